// Stand-in for the outside document library's base XML serializer (the class TalleRen's serializer derives from).
using System;
using System.Xml;

namespace C1.Document.Serialization
{
    /// <summary>
    /// Writes an <see cref="IC1Serializable"/> object as one XML element holding an element per property,
    /// and reads it back in place.
    /// </summary>
    public class C1Serializer
    {
        /// <summary>The folder that relative file names (pictures, subreports) resolve against.</summary>
        public string BasePath { get; set; }

        /// <summary>Writes <paramref name="o"/> as the element <paramref name="rootName"/>.</summary>
        public virtual void Serialize(XmlWriter writer, object o, string rootName)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            var w = new C1XmlWriter(this, writer);
            w.WriteObject(rootName, o, false, false, false);
            writer.Flush();
        }

        /// <summary>Reads the child elements of <paramref name="node"/> into <paramref name="o"/>.</summary>
        public virtual void Deserialize(XmlNodeWrapperBase node, object o)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            var xn = node as XmlNodeWrapper;
            if (xn == null)
                throw new ArgumentException("The node does not wrap a System.Xml node.", "node");
            var r = new C1XmlReader(this, xn.Node);
            r.ReadObjectContent(o);
        }

        /// <summary>Creates an object of the given type while reading; non-public constructors are allowed.</summary>
        protected internal virtual object CreateObject(Type type)
        {
            return Activator.CreateInstance(type, true);
        }

        /// <summary>Resolves a type name written in the XML; <paramref name="expectedType"/> narrows short names.</summary>
        protected internal virtual Type ResolveType(string typeName, Type expectedType)
        {
            return C1SerializationTypes.ResolveType(typeName, expectedType, GetType().Assembly);
        }
    }
}
