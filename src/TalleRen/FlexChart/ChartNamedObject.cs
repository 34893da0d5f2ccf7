/*
 * Gives chart objects a name that an owning container can vet before it changes, and saves and
 * loads that name through a shared props table. Setting Name skips equal values, then SetName asks
 * an owner that implements INamedObjectOwner to check the old and new names before storing the new
 * one. Clone builds an instance of the same type through CreateSame and copies state into it with
 * AssignFrom. The props table writes the name only when it is not null or empty, and reads it
 * straight into the field, so a loaded name never goes through the owner check.
 */
using C1.Document;
using C1.Document.Serialization;
using C1.Document.Toc;
using TalleRen;
using System.ComponentModel;

namespace TalleRen.FlexChart
{
    /// <summary>
    /// The <see cref="ChartNamedObject"/> class represents a generic named object.
    /// </summary>
    public abstract class ChartNamedObject : ChartObject, INamedObject
    {
        #region fields
        private string _name;
        /// <summary>
        /// One static table is shared by every instance; it registers the Name property.
        /// </summary>
        private static readonly NamePropsTable<ChartNamedObject> _propsTable = new NamePropsTable<ChartNamedObject>();
        #endregion fields

        #region public
        /// <summary>Specifies the name of the object.</summary>
        [DefaultValue(null)]
        [C1Category("Design")]
        [C1Description("FlexChartNamedObject.Name", "Specifies the name of the object.")]
        [ParenthesizePropertyName(true)]	// display it as "(Name)" in designer	
        [MergableProperty(false)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // An unchanged name returns early, so the owner is not asked to check it.
                if (_name == value) return;
                SetName(value);
            }
        }

        /// <summary>
        /// Creates a clone of this object.
        /// </summary>
        /// <returns>A clone of this object.</returns>
        public ChartNamedObject Clone()
        {
            ChartNamedObject newObj = (ChartNamedObject)CreateSame();
            newObj.AssignFrom(this);
            return newObj;
        }

        protected virtual void SetName(string value)
        {
            INamedObjectOwner o = Owner as INamedObjectOwner;
            if (o != null)
            {
                // The check runs before _name changes, so the owner sees both names; if CheckName
                // throws, the old name stays.
                o.CheckName(this, _name, value);
            }
            // When Owner is null or not an INamedObjectOwner, the name is stored unchecked.
            _name = value;
        }
        #endregion public

        #region props table
        internal class NamePropsTable<T0> : C1PropsTable<T0> where T0 : ChartNamedObject
        {
            public const string PropertyName = "Name";

            public NamePropsTable()
            {
                RegisterProp(PropertyName,
                    new C1PropsTable<T0>.WriteDelegate((C1WriterBase w, T0 o) =>
                    {
                        // Nothing is written for a null or empty name, so reading leaves _name as
                        // it was, null on a new object.
                        w.WriteIfNotNullOrEmpty(PropertyName, o._name);
                    }),
                    new C1PropsTable<T0>.ReadDelegate((C1ReaderBase r, T0 o) =>
                    {
                        o._name = r.ReadString();
                    }));
            }
        }
        #endregion props table
    }
}
