using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRen
{
    /// <summary>
    /// Represents <see cref="DataScope"/> that wraps grouping rows.
    /// </summary>
    public class GroupDataScope : DataScope
    {
        object _source;
        string _name;
        GroupNode _groupNode;
        DataHandler _dataHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupDataScope"/> class.
        /// </summary>
        /// <param name="source">Source of rows.</param>
        /// <param name="name">Name of the scope.</param>
        /// <param name="groupNode">Specific group node.</param>
        /// <param name="baseDataHandler">Parent scope's <see cref="DataHandler"/>.</param>
        public GroupDataScope(object source, string name, GroupNode groupNode, DataHandler baseDataHandler)
        {
            // Source and name are stored as given; only the group node decides which handler is
            // built.
            _source = source;
            _name = name;
            _groupNode = groupNode;

            // A node whose List is a GroupNodeList has child groups, so rows are walked group by
            // group; otherwise List holds record bookmarks directly. The casts throw if List is
            // any other IGroupNodeList type.
            if (groupNode.HasSubGroups)
                _dataHandler = new GroupNodeListDataHandler((GroupNodeList)groupNode.List, baseDataHandler);
            else
                _dataHandler = new BookmarkListDataHandler((BookmarkList)groupNode.List, baseDataHandler);
        }

        /// <summary>
        /// Source of rows.
        /// </summary>
        public override object Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Name of the scope (can be used in expressions).
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// <see cref="DataHandler"/> that handles the rows.
        /// </summary>
        public override DataHandler DataHandler
        {
            get { return _dataHandler; }
        }

        /// <summary>
        /// Reference to the group node.
        /// </summary>
        public GroupNode GroupNode
        {
            get { return _groupNode; }
        }
    }

    /// <summary>
    /// Represents <see cref="DataScope"/> that wraps data that is handled by <see cref="DataHandler"/>.
    /// </summary>
    public class DataHandlerDataScope : DataScope
    {
        /// <summary>
        /// Holds the handler, source and name exactly as passed in; nothing is validated, so a null
        /// handler is returned as is.
        /// </summary>
        DataHandler _dataHandler;
        string _name;
        object _source;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataHandlerDataScope"/> class.
        /// </summary>
        /// <param name="dataHandler">The source of data.</param>
        /// <param name="source">The source of data.</param>
        /// <param name="name">Name of the scope.</param>
        public DataHandlerDataScope(DataHandler dataHandler, object source, string name)
        {
            _dataHandler = dataHandler;
            _source = source;
            _name = name;
        }


        /// <summary>
        /// Source of rows.
        /// </summary>
        public override object Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Name of the scope (can be used in expressions).
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// <see cref="DataHandler"/> that handles the rows.
        /// </summary>
        public override DataHandler DataHandler
        {
            get { return _dataHandler; }
        }
    }

    /// <summary>
    /// Contains information on the datasource of the report or of the detail section with the specified group.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataSourceInfo
    {
        /// <summary>
        /// Set only through Reset, so it stays null until a collection attempt records a failure.
        /// </summary>
        private Exception _exception;
        private List<FieldInfo> _fields = new List<FieldInfo>();
        private List<FieldInfo> _textFields = new List<FieldInfo>();
        private List<FieldInfo> _imageFields = new List<FieldInfo>();

        internal DataSourceInfo()
        {
        }

        /// <summary>
        /// Clears all three field lists in place rather than replacing them, so callers holding the
        /// list references see the cleared contents. Calling with no argument also clears a
        /// previous error.
        /// </summary>
        internal void Reset(Exception exception = null)
        {
            _fields.Clear();
            _textFields.Clear();
            _imageFields.Clear();
            _exception = exception;
        }

        /// <summary>
        /// List containing data fields.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<FieldInfo> Fields
        {
            // Returns the live list, so callers can add or remove fields directly.
            get
            {
                return _fields;
            }
        }

        /// <summary>
        /// List of data fields containing text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<FieldInfo> TextFields
        {
            get
            {
                return _textFields;
            }
        }

        /// <summary>
        /// List of data fields containing images.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<FieldInfo> ImageFields
        {
            get
            {
                return _imageFields;
            }
        }

        /// <summary>
        /// Returns exception that can happen during <see cref="DataSourceInfo"/> collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Exception Error
        {
            get
            {
                return _exception;
            }
        }
    }
}
