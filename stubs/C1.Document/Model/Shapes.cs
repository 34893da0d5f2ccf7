// Stand-in for the outside document library's C1.Document shape geometry: ShapeType, ShapeBase and its kinds.
using System;
using System.ComponentModel;
using C1.Document.Serialization;

namespace C1.Document
{
    /// <summary>Kinds of shapes.</summary>
    public enum ShapeType
    {
        Rectangle = 0,
        RoundRectangle = 1,
        Ellipse = 2,
        Line = 3,
    }

    /// <summary>The geometry of a shape, relative to the bounds it is drawn in.</summary>
    public abstract class ShapeBase : IC1Serializable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }

        public abstract ShapeType ShapeType { get; }

        /// <summary>Creates a shape of the specified kind.</summary>
        public static ShapeBase CreateShape(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.Rectangle: return new RectangleShape();
                case ShapeType.RoundRectangle: return new RoundRectangleShape();
                case ShapeType.Ellipse: return new EllipseShape();
                case ShapeType.Line: return new LineShape();
                default: throw new ArgumentOutOfRangeException("shapeType");
            }
        }

        /// <summary>
        /// Sets <paramref name="target"/> to a copy of <paramref name="source"/> (null for null), moving the
        /// change handler from the old shape to the new one.
        /// </summary>
        public static void Assign<T>(ref T target, T source, PropertyChangedEventHandler handler) where T : ShapeBase
        {
            if (target != null && handler != null)
                target.PropertyChanged -= handler;
            target = source == null ? null : (T)source.Clone();
            if (target != null && handler != null)
                target.PropertyChanged += handler;
        }

        public virtual ShapeBase Clone()
        {
            ShapeBase res = (ShapeBase)MemberwiseClone();
            res.PropertyChanged = null;
            return res;
        }

        #region serialization

        /// <summary>Writes the shape's own properties (none in the base).</summary>
        protected virtual void WriteProps(C1WriterBase w)
        {
        }

        /// <summary>Reads a property the reader stands on.</summary>
        protected virtual void ReadShapeProp(C1ReaderBase r)
        {
        }

        void IC1Serializable.Serialize(C1WriterBase w) { WriteProps(w); }

        void IC1Serializable.Deserialize(C1ReaderBase r)
        {
            while (r.ReadProp())
                ReadShapeProp(r);
        }

        void IC1Serializable.ReadProp(C1ReaderBase r) { ReadShapeProp(r); }

        #endregion
    }

    public class RectangleShape : ShapeBase
    {
        public override ShapeType ShapeType { get { return ShapeType.Rectangle; } }
    }

    public class EllipseShape : ShapeBase
    {
        public override ShapeType ShapeType { get { return ShapeType.Ellipse; } }
    }

    public class RoundRectangleShape : ShapeBase
    {
        public override ShapeType ShapeType { get { return ShapeType.RoundRectangle; } }
    }

    public class LineShape : ShapeBase
    {
        public override ShapeType ShapeType { get { return ShapeType.Line; } }
    }
}
