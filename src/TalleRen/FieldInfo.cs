using System;
using System.ComponentModel;

namespace TalleRen
{
    /// <summary>
    /// Represents data field in the fields list.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FieldInfo
    {
        private string _name;
        private Type _type;
        private int _maxLength;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldInfo"/> class.
        /// </summary>
        /// <param name="name">Name of data field.</param>
        /// <param name="dataType"><see cref="Type"/> of data field.</param>
        public FieldInfo(string name, Type dataType)
        {
            // The name is stored bracketed by StringParser.Bracket, so Name can differ from the
            // string passed in.
            _name = StringParser.Bracket(name);
            _type = dataType;
            // -1 means no maximum length is known for the field.
            _maxLength = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldInfo"/> class.
        /// </summary>
        /// <param name="name">Name of data field.</param>
        /// <param name="dataType"><see cref="Type"/> of data field.</param>
        /// <param name="maxLength">Max length of data field.</param>
        public FieldInfo(string name, Type dataType, int maxLength)
        {
            _name = StringParser.Bracket(name);
            _type = dataType;
            _maxLength = maxLength;
        }

        /// <summary>
        /// Name of data field.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// <see cref="Type"/> of data field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Type DataType
        {
            get { return _type; }
        }

        /// <summary>
        /// Max length of data field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int MaxLength
        {
            get { return _maxLength; }
        }
    }
}
