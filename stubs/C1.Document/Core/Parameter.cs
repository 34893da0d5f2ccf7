// Stand-in for the outside document library's document parameters (C1.Document): Parameter, ParameterCollection, ParameterType, LabeledValue(s), ParameterValidationError.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using C1.Document.Serialization;

namespace C1.Document
{
    /// <summary>The data type of a parameter's value.</summary>
    public enum ParameterType
    {
        String,
        Int,
        Float,
        Boolean,
        DateTime,
        /// <summary>A date without time of day.</summary>
        Date,
        /// <summary>A time of day without date.</summary>
        Time,
    }

    /// <summary>
    /// A named parameter of a document source: value, data type, whether null, blank and several values are allowed,
    /// a prompt and the list of allowed values (filled by the document source when it validates).
    /// Every change calls <see cref="OnPropertyChanged"/>.
    /// </summary>
    public class Parameter : NamedObject, IC1Serializable
    {
        private object _value;
        private ParameterType _dataType = ParameterType.String;
        private bool _nullable;
        private bool _allowBlank;
        private bool _multiValue;
        private string _prompt;

        private static readonly PropsTable<Parameter> s_propsTable = new PropsTable<Parameter>();

        /// <summary>The collection that holds the parameter.</summary>
        public new ParameterCollection Owner
        {
            get { return base.Owner as ParameterCollection; }
        }

        /// <summary>The document source the parameter belongs to (the owner of its collection), or null.</summary>
        public C1DocumentSource DocumentSource
        {
            get
            {
                ParameterCollection c = Owner;
                return c == null ? null : c.Owner as C1DocumentSource;
            }
        }

        /// <summary>The value: a single value, or an array of values for a multi-value parameter; null when none.</summary>
        public object Value
        {
            get { return _value; }
            set
            {
                if (Utils.AreObjectsEqual(_value, value) && (_value == null || value == null || _value.GetType() == value.GetType()))
                    return;
                _value = value;
                OnPropertyChanged();
            }
        }

        public ParameterType DataType
        {
            get { return _dataType; }
            set
            {
                if (_dataType == value)
                    return;
                _dataType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Whether the value may be missing (null).</summary>
        public bool Nullable
        {
            get { return _nullable; }
            set
            {
                if (_nullable == value)
                    return;
                _nullable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Whether a string value may be blank.</summary>
        public bool AllowBlank
        {
            get { return _allowBlank; }
            set
            {
                if (_allowBlank == value)
                    return;
                _allowBlank = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Whether the value may be an array of several values.</summary>
        public bool MultiValue
        {
            get { return _multiValue; }
            set
            {
                if (_multiValue == value)
                    return;
                _multiValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The text a user is asked with.</summary>
        public string Prompt
        {
            get { return _prompt; }
            set
            {
                if (_prompt == value)
                    return;
                _prompt = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The values the parameter may take, as worked out at the last validation; null when any value is allowed.</summary>
        public LabeledValues AllowedValues { get; internal set; }

        /// <summary>Called after any property changed; the base does nothing.</summary>
        protected virtual void OnPropertyChanged()
        {
        }

        /// <summary>The table of the saved properties.</summary>
        protected virtual IC1PropsTable GetPropsTable()
        {
            return s_propsTable;
        }

        public override object CreateSame()
        {
            return new Parameter();
        }

        /// <summary>Copies name, value, data type, flags and prompt.</summary>
        public override void AssignFrom(object source)
        {
            Parameter p = source as Parameter;
            if (p == null)
                return;
            Name = p.Name;
            _dataType = p._dataType;
            _value = p._value is Array ? ((Array)p._value).Clone() : p._value;
            _nullable = p._nullable;
            _allowBlank = p._allowBlank;
            _multiValue = p._multiValue;
            _prompt = p._prompt;
            OnPropertyChanged();
        }

        void IC1Serializable.Serialize(C1WriterBase w)
        {
            GetPropsTable().Serialize(w, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase r)
        {
            GetPropsTable().Deserialize(r, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase r)
        {
        }

        /// <summary>The saved properties of a parameter; tables of derived parameters derive from it and add theirs.</summary>
        public class PropsTable<T> : C1PropsTable<T> where T : Parameter
        {
            public PropsTable()
            {
                RegisterProp("Name", (w, o) => w.WriteIfNotNullOrEmpty("Name", o.Name), (r, o) => o.Name = r.ReadString());
                RegisterProp("DataType", (w, o) => w.WriteEnum("DataType", o._dataType, ParameterType.String), (r, o) => o._dataType = r.ReadEnum<ParameterType>());
                RegisterProp("Prompt", (w, o) => w.WriteIfNotNullOrEmpty("Prompt", o._prompt), (r, o) => o._prompt = r.ReadString());
                RegisterProp("Nullable", (w, o) => w.WriteBool("Nullable", o._nullable, false), (r, o) => o._nullable = r.ReadBool());
                RegisterProp("AllowBlank", (w, o) => w.WriteBool("AllowBlank", o._allowBlank, false), (r, o) => o._allowBlank = r.ReadBool());
                RegisterProp("MultiValue", (w, o) => w.WriteBool("MultiValue", o._multiValue, false), (r, o) => o._multiValue = r.ReadBool());
                // the value keeps its type (a "type" attribute), so numbers, dates and arrays load back as they were
                RegisterProp("Value", (w, o) => w.WriteObject("Value", o._value, false, true, false), (r, o) => o._value = r.ReadObject((object)null, (Type)null));
            }
        }
    }

    /// <summary>The parameters of a document source: a named collection whose <see cref="OwnedCollection{T}.Owner"/> is the document source.</summary>
    public class ParameterCollection : NamedCollection<Parameter>
    {
    }

    /// <summary>One allowed value of a parameter and the label it is shown with.</summary>
    public class LabeledValue
    {
        public LabeledValue(Parameter parameter, object value, string label)
        {
            Value = value;
            Label = label;
        }

        public object Value { get; private set; }
        public string Label { get; private set; }

        public override string ToString()
        {
            return Label;
        }
    }

    /// <summary>A read-only list of allowed values.</summary>
    public class LabeledValues : ReadOnlyCollection<LabeledValue>
    {
        /// <summary>No allowed value at all.</summary>
        public static readonly LabeledValues Empty = new LabeledValues(new LabeledValue[0]);

        public LabeledValues(IList<LabeledValue> list) : base(list)
        {
        }
    }

    /// <summary>Why a parameter's value was refused; the callers read only which parameter it was.</summary>
    public class ParameterValidationError
    {
        public ParameterValidationError(Parameter parameter, object value, string message)
        {
            Parameter = parameter;
        }

        public Parameter Parameter { get; private set; }
    }
}
