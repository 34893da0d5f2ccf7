using C1.Document;
using C1.Document.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace TalleRen
{
	/// <summary>
	/// Report parameter. 
	/// </summary>
	public class ReportParameter : Parameter, IC1Serializable
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameter"/> class.
        /// </summary>
        public ReportParameter()
		{
            // The definition is created here and never replaced, so AllowedValuesDefinition is
            // never null for the life of the parameter.
            _allowedValuesDef = new AllowedValuesDefinition(this);
        }

        /// <summary>
        /// Designer serialization hook found by name; the definition is written only when it holds
        /// something.
        /// </summary>
        bool ShouldSerializeAllowedValuesDefinition()
        {
            return _allowedValuesDef.ShouldSerialize();
        }
        void ResetAllowedValuesDefinition()
        {
            _allowedValuesDef.ResetAll();
        }

		/// <summary>
		/// Returns the table of serializable properties of the parameter.
		/// </summary>
		protected override IC1PropsTable GetPropsTable()
		{
			return _propsTable;
		}

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <remarks>
        /// Must contain only alphanumeric and underscore characters.
        /// </remarks>
        protected override void SetName(string value)
        {
            base.SetName(value);
            // Raises the change after the base has stored the name, so the owning collection sees
            // the new name when it tells the report.
            this.OnPropertyChanged();
        }

        /// <summary>
        /// Should be overriden in child classes to update owner collection when some properties is changed
        /// object should decide what to do by itself based on private _ownerCollection field.
        /// </summary>
        protected override void OnPropertyChanged()
        {
            // A parameter that is not in a ReportParameterCollection raises nothing.
            var oCol = this.Owner as ReportParameterCollection;
            if (oCol != null)
                oCol.OnParametersChanged();
        }

        /// <summary>
        /// Parent flex report.
        /// </summary>
        public FlexReport ParentReport
        {
            get
            {
                return DocumentSource as FlexReport;
            }
        }

        AllowedValuesDefinition _allowedValuesDef;
        /// <summary>
        /// AllowedValuesDefinition
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("ReportParameter.AllowedValuesDefinition", "Specifies the list of available values of the report parameter .")]
        public AllowedValuesDefinition AllowedValuesDefinition
        {
            get { return _allowedValuesDef; }
        }

        string _displayText;
        /// <summary>
        /// DisplayText
        /// </summary>
        public string DisplayText
        {
            get { return _displayText; }
            internal set { _displayText = value; }
        }
        /// <summary>
        /// One table is shared by all instances; it is static and holds no per-instance state.
        /// </summary>
        static readonly ReportParameterPropsTable _propsTable = new ReportParameterPropsTable();
        private class ReportParameterPropsTable : Parameter.PropsTable<ReportParameter>
        {
            const string propAllowedValuesDefinition = nameof(AllowedValuesDefinition);
            public ReportParameterPropsTable()
            {
                // The property is read into the existing definition object rather than assigned,
                // because it has no setter.
                RegisterProp(propAllowedValuesDefinition,
                    (w, o) => { w.WriteObject(propAllowedValuesDefinition, o.AllowedValuesDefinition); },
                    (r, o) => { r.ReadObject(o.AllowedValuesDefinition, null); });
            }
        }

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            _propsTable.Serialize(writer, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }

        #region ICloneable

        /// <summary>
        /// Create new instance of the <see cref="ReportParameter"/> same type as this instance.
        /// </summary>
        /// <returns>An object that is same type as this instance.</returns>
        public override object CreateSame()
        {
            return new ReportParameter();
        }

        /// <summary>
        /// Initialize this instance from the specified object.
        /// </summary>
        /// <param name="source">The object to take properties from.</param>
        public override void AssignFrom(object source)
        {
            base.AssignFrom(source);
            var p = source as ReportParameter;
            if (p != null)
            {
                // Copies into this parameter's own definition, so the two parameters do not share
                // one definition object.
                _allowedValuesDef.AssignFrom(p._allowedValuesDef);
            }
        }
        
        internal void NotifyChanged()
        {
        }
        internal void DeinitValues()
        {
            // Clears the cached results and parsed expressions of every allowed value, both label
            // and value, so the next read parses and evaluates again.
            foreach (var lv in _allowedValuesDef.Values)
            {
                lv.Label.Deinit();
                lv.Value.Deinit();
            }
        }
        /// <summary>
        /// True when the binding, or any allowed value's label or value expression, names rp as an
        /// identifier. Constant values never depend on anything.
        /// </summary>
        internal bool DependsOn(ReportParameter rp)
        {
            if (_allowedValuesDef.Binding.ReferencesParameter(rp))
                return true;
            foreach (var lv in _allowedValuesDef.Values)
            {
                if (lv.Value.DependsOnParameter(rp) || lv.Label.DependsOnParameter(rp))
                    return true;
            }
            return false;
        }
		#endregion

        internal List<ReportParameter> GetDependentParameters()
        {
            // Needs a parent report; a parameter not attached to a FlexReport would fail on
            // r.Parameters.
            var r = this.ParentReport;
            var list = new List<ReportParameter>();
            foreach (ReportParameter p in r.Parameters)
            {
                // A parameter never lists itself, even when its own expressions name it.
                if (p == this) continue;
                if (this.DependsOn(p))
                    list.Add(p);
            }
            return list;
        }
	}

}
