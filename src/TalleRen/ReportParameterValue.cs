using System;
using System.ComponentModel;
using C1.Document;
using C1.Document.Serialization;
using TalleRen.ScriptEngine;

namespace TalleRen
{
	/// <summary>
	/// ReportParameterValue is an object that represents <see cref="ReportParameter"/> and their effective values.
	/// </summary>
	public class ReportParameterValue : NamedObject, IC1Serializable, IScriptContextProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameterValue"/> class.
        /// </summary>
        public ReportParameterValue()
            : base()
        {
            // The value object reports its changes back through this owner, so an edit made
            // directly on Value also marks the report changed.
            _value = new ScriptObjectValue() { Owner = this };
        }

        ScriptObjectValue _value;
        bool ShouldSerializeValue()
        {
            return _value.ShouldSerialize(null);
        }
        void ResetValue()
        {
            _value.Clear();
        }

        /// <summary>
        /// Does nothing until the value sits in a collection whose owner has a report.
        /// </summary>
        void OnValueChanged()
        {
            var r = this.ParentReport;
            if (r != null)
                r.OnReportDefinitionChanged();
        }

        /// <summary>
        /// Parent report.
        /// </summary>
        [Browsable(false)]
        public FlexReport ParentReport
        {
            get
            {
                // Both the collection and its owner must be set; otherwise there is no report and
                // null is returned.
                if (this.Owner != null && this.Owner.Owner != null)
                {
                    return this.Owner.Owner.Report;
                }
                return null;
            }
        }
        /// <summary>
        /// Parent value collection.
        /// </summary>
        [Browsable(false)]
        public ReportParameterValues Owner
        {
            get
            {
                return (ReportParameterValues)base.Owner;
            }
        }

        const string propName = "Name";
        const string propValue = "Value";

        /// <summary>
        /// Gets or sets the Value of the parameter.
        /// </summary>
        public ScriptObjectValue Value
        {
            get { return _value; }
            set
            {
                // SetProp copies into the existing value object and leaves it in place, so its
                // owner link survives. The report is notified only when something differs.
                if (_value.SetProp(value))
                {
                    OnValueChanged();
                }
            }
        }
        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        /// <remarks>
        /// Must contain only alphanumeric and underscore characters.
        /// </remarks>
        protected override void SetName(string value)
        {
            base.SetName(value);
            // Renaming counts as a change to the report definition.
            this.OnValueChanged();
        }

        #region ICloneable

        /// <summary>
        /// Initializes a new instance of <see cref="ReportParameterValue"/> with the same properties as this object.
        /// </summary>
        /// <returns>An object that is same type as this instance.</returns>
        public override object CreateSame()
        {
            return new ReportParameterValue();
        }

        /// <summary>
        /// Initializes the current instance of <see cref="ReportParameterValue"/> using properties of the specified object.
        /// </summary>
        /// <param name="source">The object to take properties from.</param>
        public override void AssignFrom(object source)
        {
            var p = source as ReportParameterValue;
            if (p != null)
            {
                // Name is set through the setter, so copying can notify the report.
                this.Name = p.Name;
                _value.AssignFrom(p._value);
            }
        }

        #endregion

        #region IC1Serializable

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            // An empty name is not written, and a value that equals the default is left out.
            writer.WriteIfNotNullOrEmpty(propName, this.Name);
            if (_value.ShouldSerialize(null))
                writer.WriteObject(propValue, _value, false, false);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            // Unknown property names are skipped, so data with extra properties still loads.
            while (reader.ReadProp())
            {
                switch (reader.PropName)
                {
                    case propName:
                        this.Name = reader.ReadString();
                        break;
                    case propValue:
                        reader.ReadObject(_value, null);
                        break;
                }
            }
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #endregion IC1Serializable

        #region IScriptContextProvider

        ReportScriptContextBase IScriptContextProvider.ScriptContext
        {
            get
            {
                // With no parent report there is no script context, and expressions evaluate to
                // the default.
                var r = this.ParentReport;
                if (r != null)
                    return r.ScriptContext;
                return null;
            }
        }

        void IScriptContextProvider.OnChanged(object o)
        {
            OnValueChanged();
        }

        #endregion IScriptContextProvider
    }
}
