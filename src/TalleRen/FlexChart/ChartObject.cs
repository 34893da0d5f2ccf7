/*
 * Base for chart parts that reach their chart field and report through the abstract Field
 * property, and that are saved and loaded through a per-type props table. Serialize and
 * Deserialize both hand the work to GetPropsTable, so each concrete type decides which properties
 * are persisted. OnPropertyChanged passes change notices on to the field when there is one.
 */
using C1.Document;
using C1.Document.Serialization;
using TalleRen;

namespace TalleRen.FlexChart
{
    public abstract class ChartObject : OwnedObject, IC1Serializable
    {
        #region methods

        #region internal
        /// <summary>
        /// Each concrete type returns the table whose registered read and write delegates Serialize
        /// and Deserialize run.
        /// </summary>
        internal abstract IC1PropsTable GetPropsTable();
        #endregion internal

        #region protected

        protected virtual void OnPropertyChanged()
        {
            // Field is read once into a local, so the null check and the call use the same value.
            FlexChartFieldBase field = Field;
            if (field != null)
            {
                field.OnPropertyChanged();
            }
        }

        #endregion protected
        #endregion methods

        /// <summary>
        /// Gets the <see cref="FlexChartFieldBase"/> object this object belongs to.
        /// </summary>
        public abstract FlexChartFieldBase Field
        {
            get;
        }

        /// <summary>
        /// Returns the parent report this object belongs to.
        /// </summary>
        public FlexReport ParentReport
        {
            get
            {
                // ParentReport is null whenever the object has no field.
                FlexChartFieldBase @field = Field;
                if (@field != null)
                {
                    return @field.ParentReport;
                }
                return null;
            }
        }
        #region IC1Serializable Members

        void IC1Serializable.Deserialize(C1ReaderBase a)
        {
            this.GetPropsTable().Deserialize(a, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase a)
        {
        }

        void IC1Serializable.Serialize(C1WriterBase a)
        {
            this.GetPropsTable().Serialize(a, this);
        }

        #endregion
    }
}
