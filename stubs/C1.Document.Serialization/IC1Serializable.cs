// Stand-in for the outside document library's C1.Document.Serialization interfaces: IC1Serializable, IC1SerializableCollection, IC1PropsTable.
namespace C1.Document.Serialization
{
    /// <summary>An object that writes its properties through a <see cref="C1WriterBase"/> and reads them back.</summary>
    public interface IC1Serializable
    {
        /// <summary>Writes the object's properties as child elements of the current element.</summary>
        void Serialize(C1WriterBase w);
        /// <summary>Reads the object's properties from the child elements of the current element.</summary>
        void Deserialize(C1ReaderBase r);
        /// <summary>Reads the property the reader stands on when the props table has no reader registered for it.</summary>
        void ReadProp(C1ReaderBase r);
    }

    /// <summary>A collection that adds deserialized items itself (used instead of IList.Add).</summary>
    public interface IC1SerializableCollection
    {
        void Add(object item);
    }

    /// <summary>A table of named property writers and readers for one type.</summary>
    public interface IC1PropsTable
    {
        void Serialize(C1WriterBase w, object o);
        void Deserialize(C1ReaderBase r, object o);
    }

    /// <summary>How much of a type name is written for an object or collection item.</summary>
    public enum C1TypeNameEncodingMode
    {
        /// <summary>No type name is written.</summary>
        Never,
        /// <summary>The short type name.</summary>
        Fast,
        /// <summary>The full type name.</summary>
        Full,
        /// <summary>The full type name, always written.</summary>
        Always,
    }

    /// <summary>Creates an object for an item whose type name cannot be resolved; the reader stands on the item element.</summary>
    public delegate object ReadUnknownObjectDelegate(C1ReaderBase r, string typeName);
}
