// Stand-in for the outside document library's C1.Document links: C1Hyperlink, link targets, C1DocumentAction and C1BookmarkPosition.
using System;
using System.Collections.Generic;
using C1.Document.Serialization;
using C1.Interop;

namespace C1.Document
{
    /// <summary>Where a link leads.</summary>
    public abstract class C1LinkTargetBase
    {
    }

    /// <summary>A link to a bookmark of the document, optionally after running an action.</summary>
    public class C1LinkTarget : C1LinkTargetBase
    {
        public C1LinkTarget(C1DocumentAction action, string bookmark)
        {
            Action = action;
            Bookmark = bookmark;
        }

        /// <summary>Action run before going to the bookmark (null: none).</summary>
        public C1DocumentAction Action { get; private set; }

        public string Bookmark { get; private set; }

        public override string ToString()
        {
            return "#" + Bookmark;
        }
    }

    /// <summary>A link to a file or URL.</summary>
    public class C1LinkTargetFile : C1LinkTargetBase
    {
        public C1LinkTargetFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public override string ToString()
        {
            return FileName;
        }
    }

    /// <summary>A hyperlink of a render object.</summary>
    public class C1Hyperlink
    {
        public C1Hyperlink(C1LinkTargetBase linkTarget)
            : this(linkTarget, null)
        {
        }

        /// <summary>A link to <paramref name="linkTarget"/>; the status text is for a viewer, which the stand-in has not.</summary>
        public C1Hyperlink(C1LinkTargetBase linkTarget, string statusText)
        {
            LinkTarget = linkTarget;
        }

        public C1LinkTargetBase LinkTarget { get; private set; }

        public override string ToString()
        {
            return LinkTarget == null ? "" : LinkTarget.ToString();
        }
    }

    /// <summary>A position in a paginated document: the page and the bounds on it.</summary>
    public class C1BookmarkPosition
    {
        public C1BookmarkPosition(int pageIndex, Rect bounds)
        {
            PageIndex = pageIndex;
            Bounds = bounds;
        }

        public int PageIndex { get; private set; }

        public Rect Bounds { get; private set; }

        public override string ToString()
        {
            return "page " + PageIndex + " " + Bounds;
        }
    }

    /// <summary>
    /// An action a document source runs when a link is followed. Kinds register under a short tag and a number
    /// so that saved documents can name them.
    /// </summary>
    public abstract class C1DocumentAction : IC1Serializable
    {
        private static readonly Dictionary<string, Type> s_byTag = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, KeyValuePair<string, int>> s_byType = new Dictionary<Type, KeyValuePair<string, int>>();

        protected C1DocumentAction()
        {
        }

        /// <summary>Registers an action kind under its tag and number.</summary>
        protected static void RegisterType(Type type, string tag, int number)
        {
            lock (s_byTag)
            {
                Type known;
                if (s_byTag.TryGetValue(tag, out known) && known != type)
                    throw new InvalidOperationException("Action tag '" + tag + "' is already registered.");
                foreach (KeyValuePair<Type, KeyValuePair<string, int>> e in s_byType)
                    if (e.Key != type && e.Value.Value == number)
                        throw new InvalidOperationException("Action number " + number + " is already registered.");
                s_byTag[tag] = type;
                s_byType[type] = new KeyValuePair<string, int>(tag, number);
            }
        }

        /// <summary>The table of the properties written and read for this action.</summary>
        public abstract IC1PropsTable GetPropsTable();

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

        /// <summary>Base of the property tables of actions.</summary>
        public class PropsTable<T> : C1PropsTable<T> where T : C1DocumentAction
        {
        }
    }
}
