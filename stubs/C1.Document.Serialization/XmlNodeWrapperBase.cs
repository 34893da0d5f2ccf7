// Stand-in for the outside document library's C1.Document.Serialization.XmlNodeWrapperBase / XmlNodeWrapper: a read-only view of an XML node.
using System.Collections.Generic;
using System.Xml;

namespace C1.Document.Serialization
{
    /// <summary>A read-only view of an XML node with the few navigation methods the readers use.</summary>
    public abstract class XmlNodeWrapperBase
    {
        /// <summary>The first node matching the XPath expression relative to this node, or null.</summary>
        public abstract XmlNodeWrapperBase SelectSingleNode(string xpath);

        /// <summary>All nodes matching the XPath expression relative to this node (empty when none).</summary>
        public abstract IList<XmlNodeWrapperBase> SelectNodes(string xpath);

        /// <summary>The concatenated text of the node.</summary>
        public abstract string GetInnerText();

        /// <summary>The parent node, or null.</summary>
        public abstract XmlNodeWrapperBase GetParent();

        /// <summary>The first ELEMENT child, or null.</summary>
        public abstract XmlNodeWrapperBase GetFirstChild();

        /// <summary>The value of the attribute, or null when it is absent.</summary>
        public abstract string GetAttr(string name);
    }

    /// <summary>An <see cref="XmlNodeWrapperBase"/> over a System.Xml node.</summary>
    public class XmlNodeWrapper : XmlNodeWrapperBase
    {
        public XmlNodeWrapper(XmlNode node)
        {
            Node = node;
        }

        /// <summary>The wrapped node.</summary>
        public XmlNode Node { get; private set; }

        internal static XmlNodeWrapper Wrap(XmlNode node)
        {
            return node == null ? null : new XmlNodeWrapper(node);
        }

        public override XmlNodeWrapperBase SelectSingleNode(string xpath)
        {
            return Wrap(Node.SelectSingleNode(xpath));
        }

        public override IList<XmlNodeWrapperBase> SelectNodes(string xpath)
        {
            var result = new List<XmlNodeWrapperBase>();
            var list = Node.SelectNodes(xpath);
            if (list != null)
            {
                foreach (XmlNode n in list)
                    result.Add(new XmlNodeWrapper(n));
            }
            return result;
        }

        public override string GetInnerText()
        {
            return Node.InnerText;
        }

        public override XmlNodeWrapperBase GetParent()
        {
            var attr = Node as XmlAttribute;
            return Wrap(attr != null ? attr.OwnerElement : Node.ParentNode);
        }

        public override XmlNodeWrapperBase GetFirstChild()
        {
            for (var n = Node.FirstChild; n != null; n = n.NextSibling)
            {
                if (n.NodeType == XmlNodeType.Element)
                    return new XmlNodeWrapper(n);
            }
            return null;
        }

        public override string GetAttr(string name)
        {
            var e = Node as XmlElement;
            if (e == null)
                return null;
            var a = e.GetAttributeNode(name);
            return a == null ? null : a.Value;
        }
    }
}
