/*
 * Holds one sort key: a script expression plus a direction, each wrapped in a script value whose
 * Owner is this definition. A DataSource owns a SortDefinitionCollection, which becomes each
 * definition's owner through IOwnedObject.Owner. Changes made through the Expression and Direction
 * setters, or reported by the wrapped values through IScriptContextProvider.OnChanged, reach the
 * report as OnReportDefinitionChanged, but only while that ownership chain leads to a report.
 * Serialization goes through one static props table, which writes each value only when
 * ShouldSerialize reports a difference from its default.
 */
using System.ComponentModel;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen
{
    /// <summary>
    /// Defines expression and direction for sorting.
    /// </summary>
    public class SortDefinition : IOwnedObject, ICloneableObject, IC1Serializable, IScriptContextProvider
    {
        /// <summary>
        /// Assigned only through IOwnedObject.Owner. While it is null, ParentReport is null and
        /// change notifications go nowhere.
        /// </summary>
        private SortDefinitionCollection _owner;

        private ScriptStringValue _expression;
        private ScriptEnumValue<SortDirection> _direction;

        internal const SortDirection DefaultDirection = SortDirection.Ascending;

        /// <summary>
        /// Initializes a new instance of the <see cref="SortDefinition"/> class.
        /// </summary>
        public SortDefinition()
        {
            // Setting Owner to this lets the wrapped values reach the script context and report
            // changes back through IScriptContextProvider.
            _expression = new ScriptStringValue() { Owner = this };
            _direction = new ScriptEnumValue<SortDirection>() { Owner = this, Value = DefaultDirection };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortDefinition"/> class.
        /// </summary>
        /// <param name="expression">Expression for sorting.</param>
        /// <param name="direction">Sorting direction.</param>
        public SortDefinition(string expression, SortDirection direction)
            : this()
        {
            // If these assignments raise change notifications, Owner_Changed finds no report,
            // because _owner is still null at this point.
            _expression.Value = expression;
            _direction.Value = direction;
        }

        /// <summary>
        /// A definition that is detached, or whose collection has no DataSource or report, drops
        /// the change without error.
        /// </summary>
        private void Owner_Changed()
        {
            var report = ParentReport;
            if (report != null)
                report.OnReportDefinitionChanged();
        }

        internal void Deinit()
        {
            _expression.Deinit();
            _direction.Deinit();
        }

        /// <summary>
        /// Puts both values back to their defaults first, and then releases them the same way
        /// Deinit does.
        /// </summary>
        internal void ResetValues()
        {
            _expression.ResetValue();
            _direction.ResetValue();
            _expression.Deinit();
            _direction.Deinit();
        }

        /// <summary>
        /// Assign properties from another <see cref="SortDefinition"/> instance.
        /// </summary>
        /// <param name="source">The source <see cref="SortDefinition"/>.</param>
        public void AssignFrom(SortDefinition source)
        {
            // Copies only the two values; _owner is not copied, so the target stays in its own
            // collection.
            _expression.AssignFrom(source._expression);
            _direction.AssignFrom(source._direction);
        }

        /// <summary>
        /// Gets the parent <see cref="FlexReport"/>.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public FlexReport ParentReport
        {
            get
            {
                // The report is reached as collection, then DataSource, then ParentReport; a null
                // anywhere in that chain yields null.
                return Owner != null ? Owner.Report : null;
            }
        }

        /// <summary>
        /// Gets the collection that owns the <see cref="SortDefinition"/>.
        /// </summary>
        [Browsable(false)]
        public SortDefinitionCollection Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Gets or sets expression for sorting.
        /// </summary>
        public ScriptStringValue Expression
        {
            get { return _expression; }
            set
            {
                // The report is notified only when SetProp returns true.
                if (_expression.SetProp(value))
                    Owner_Changed();
            }
        }

        /// <summary>
        /// Gets or sets sorting direction.
        /// </summary>
        public ScriptEnumValue<SortDirection> Direction
        {
            get { return _direction; }
            set
            {
                if (_direction.SetProp(value))
                    Owner_Changed();
            }
        }

        #region IOwnedObject

        object IOwnedObject.Owner
        {
            get { return _owner; }
            // The cast accepts null but throws for any owner that is not a
            // SortDefinitionCollection.
            set { _owner = (SortDefinitionCollection)value; }
        }

        #endregion

        #region ICloneableObject

        object ICloneableObject.CreateSame()
        {
            // Together with AssignFrom, this clones a definition; the clone starts with no owner.
            return new SortDefinition();
        }

        void ICloneableObject.AssignFrom(object a)
        {
            AssignFrom((SortDefinition)a);
        }

        #endregion

        #region IC1Serializable

        void IC1Serializable.Serialize(C1WriterBase w)
        {
            _serialization.Serialize(w, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase r)
        {
            _serialization.Deserialize(r, this);
        }

        /// <summary>
        /// Empty; both properties are read through the props table during Deserialize.
        /// </summary>
        void IC1Serializable.ReadProp(C1ReaderBase r)
        {
        }

        #endregion

        #region IScriptContextProvider

        ReportScriptContextBase IScriptContextProvider.ScriptContext
        {
            // This requires an attached report; when ParentReport is null, reading ScriptContext
            // throws NullReferenceException.
            get { return ParentReport.ScriptContext; }
        }

        void IScriptContextProvider.OnChanged(object sender)
        {
            Owner_Changed();
        }

        #endregion

        #region Serialization

        private class SortDefinitionPropsTable : C1PropsTable<SortDefinition>
        {
            public SortDefinitionPropsTable()
            {
                WriteDelegate write;
                ReadDelegate read;

                const string strExpression = "Expression";
                write = (w, o) =>
                {
                    // Null is passed as the default, so the expression is written only when
                    // ShouldSerialize says it differs from that.
                    if (o._expression.ShouldSerialize(null))
                        w.WriteObject(strExpression, o._expression, false, false);
                };
                read = (r, o) =>
                {
                    r.ReadObject(o._expression, null);
                };
                RegisterProp(strExpression, write, read);

                const string strDirection = "Direction";
                write = (w, o) =>
                {
                    // Passing DefaultDirection means an Ascending direction is left out of the
                    // output, and the constructor restores it on load.
                    if (o._direction.ShouldSerialize(DefaultDirection))
                        w.WriteObject(strDirection, o._direction, false, false);
                };
                read = (r, o) =>
                {
                    r.ReadObject(o._direction, null);
                };
                RegisterProp(strDirection, write, read);
            }
        }

        /// <summary>
        /// Built once and shared by every SortDefinition; the lambdas take the instance as their
        /// argument, so they keep no per-object state.
        /// </summary>
        private static readonly SortDefinitionPropsTable _serialization = new SortDefinitionPropsTable();

        #endregion
    }

    /// <summary>
    /// Represents collection of <see cref="SortDefinition"/> objects.
    /// </summary>
    public class SortDefinitionCollection : ReportOwnedCollection<SortDefinition>
    {
        internal SortDefinitionCollection(DataSource owner)
        {
            ((IOwnedObject)this).Owner = owner;
        }


        /// <summary>
        /// Returns true at the first definition with a non-empty expression; an empty collection,
        /// or one holding only blank expressions, gives false.
        /// </summary>
        internal bool HasExpressions()
        {
            foreach (SortDefinition sd in this)
            {
                if (!string.IsNullOrEmpty(sd.Expression))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the <see cref="DataSource"/> that owns the collection.
        /// </summary>
        public new DataSource Owner
        {
            get { return (DataSource)base.Owner; }
        }

        /// <summary>
        /// Gets the <see cref="FlexReport"/> this collection belongs to.
        /// </summary>
        public override FlexReport Report
        {
            // Resolved through the owning DataSource, so a collection without a DataSource has no
            // report.
            get { return Owner != null ? Owner.ParentReport : null; }
        }
    }
}
