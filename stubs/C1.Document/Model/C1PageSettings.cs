// Stand-in for the outside document library's C1.Document page settings: C1PaperSize, C1PageSettings and C1PaperSizeConverter's paper table.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.Document
{
    /// <summary>Named paper sizes (numbered as the common printer paper kinds).</summary>
    public enum C1PaperSize
    {
        Custom = 0,
        Letter = 1,
        LetterSmall = 2,
        Tabloid = 3,
        Ledger = 4,
        Legal = 5,
        Statement = 6,
        Executive = 7,
        A3 = 8,
        A4 = 9,
        A4Small = 10,
        A5 = 11,
        B4 = 12,
        B5 = 13,
        Folio = 14,
        Quarto = 15,
        Standard10x14 = 16,
        Standard11x17 = 17,
        Note = 18,
        Number10Envelope = 20,
        DLEnvelope = 27,
        C5Envelope = 28,
        A6 = 70,
    }

    /// <summary>Page size, orientation and margins of a document.</summary>
    public class C1PageSettings
    {
        public C1PageSettings()
        {
            C1PaperSizeConverter.Paper letter = C1PaperSizeConverter.PaperSizes.FindPaper(C1PaperSize.Letter);
            PaperSize = C1PaperSize.Letter;
            Width = letter.Width;
            Height = letter.Height;
            LeftMargin = TopMargin = RightMargin = BottomMargin = new Unit(1, UnitTypeEnum.Inch);
        }

        public C1PaperSize PaperSize { get; set; }

        public bool Landscape { get; set; }

        public Unit Width { get; set; }

        public Unit Height { get; set; }

        public Unit LeftMargin { get; set; }

        public Unit TopMargin { get; set; }

        public Unit RightMargin { get; set; }

        public Unit BottomMargin { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1}x{2}{3}", PaperSize, Width, Height, Landscape ? " landscape" : "");
        }
    }

    /// <summary>Converts paper sizes; holds the table of known papers.</summary>
    public class C1PaperSizeConverter
    {
        /// <summary>A known paper: its kind and its portrait size.</summary>
        public class Paper
        {
            public Paper(C1PaperSize size, Unit width, Unit height)
            {
                Size = size;
                Width = width;
                Height = height;
            }

            public C1PaperSize Size { get; private set; }

            public Unit Width { get; private set; }

            public Unit Height { get; private set; }
        }

        /// <summary>The table of known papers.</summary>
        public class PaperCollection : ReadOnlyCollection<Paper>
        {
            internal PaperCollection(IList<Paper> list) : base(list)
            {
            }

            /// <summary>Finds the paper of the specified kind, or null.</summary>
            public Paper FindPaper(C1PaperSize size)
            {
                foreach (Paper p in this)
                    if (p.Size == size)
                        return p;
                return null;
            }
        }

        private static Paper In(C1PaperSize s, double w, double h) { return new Paper(s, new Unit(w, UnitTypeEnum.Inch), new Unit(h, UnitTypeEnum.Inch)); }

        private static Paper Mm(C1PaperSize s, double w, double h) { return new Paper(s, new Unit(w, UnitTypeEnum.Mm), new Unit(h, UnitTypeEnum.Mm)); }

        public static readonly PaperCollection PaperSizes = new PaperCollection(new List<Paper>
        {
            In(C1PaperSize.Letter, 8.5, 11),
            In(C1PaperSize.LetterSmall, 8.5, 11),
            In(C1PaperSize.Tabloid, 11, 17),
            In(C1PaperSize.Ledger, 17, 11),
            In(C1PaperSize.Legal, 8.5, 14),
            In(C1PaperSize.Statement, 5.5, 8.5),
            In(C1PaperSize.Executive, 7.25, 10.5),
            Mm(C1PaperSize.A3, 297, 420),
            Mm(C1PaperSize.A4, 210, 297),
            Mm(C1PaperSize.A4Small, 210, 297),
            Mm(C1PaperSize.A5, 148, 210),
            Mm(C1PaperSize.B4, 250, 353),
            Mm(C1PaperSize.B5, 176, 250),
            In(C1PaperSize.Folio, 8.5, 13),
            Mm(C1PaperSize.Quarto, 215, 275),
            In(C1PaperSize.Standard10x14, 10, 14),
            In(C1PaperSize.Standard11x17, 11, 17),
            In(C1PaperSize.Note, 8.5, 11),
            In(C1PaperSize.Number10Envelope, 4.125, 9.5),
            Mm(C1PaperSize.DLEnvelope, 110, 220),
            Mm(C1PaperSize.C5Envelope, 162, 229),
            Mm(C1PaperSize.A6, 105, 148),
        });
    }
}
