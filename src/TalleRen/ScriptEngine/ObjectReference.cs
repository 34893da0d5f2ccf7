using System.Collections;
using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// Stands for an object that is looked at only when the expression is evaluated, such as a
    /// page number known in the second pass.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ObjectReference
    {
        object _value;

        /// <summary>
        /// Creates a reference to an object.
        /// </summary>
        public ObjectReference(object value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets or sets the object referred to.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets the current value: a tag gives its value, a field source its field value, anything
        /// else is returned as it is.
        /// </summary>
        public object GetValue(ScriptEngine engine, ArrayList parms)
        {
            ScriptTag tag = _value as ScriptTag;
            if (tag != null)
                return tag.GetObjectValue();
            IFieldValueSource source = _value as IFieldValueSource;
            if (source != null)
                return source.GetValue();
            ValueHolder vh = _value as ValueHolder;
            if (vh != null)
                return vh.Value;
            return _value;
        }
    }
}
