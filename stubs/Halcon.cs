// Stand-in for the HALCON vision library (HalconDotNet): images, rectangular regions, tuples and the
// OCR classifier, computed from their input. The classifier file is this stand-in's own plain text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace HalconDotNet
{
    public class HObject
    {
    }

    /// <summary>
    /// An image read from a file, keeping its pixels.
    /// </summary>
    public class HImage : HObject
    {
        internal Bitmap bitmap;

        public HImage()
        {
        }

        public HImage(string fileName) => bitmap = new Bitmap(fileName);

        /// <summary>
        /// Dark print on a light background.
        /// </summary>
        internal bool Dark(int row, int column) => bitmap.GetPixel(column, row).GetBrightness() < 0.5;
    }

    /// <summary>
    /// One or more rectangles, each row1, column1, row2, column2.
    /// </summary>
    public class HRegion : HObject
    {
        internal List<int[]> rectangles = new List<int[]>();

        public HRegion()
        {
        }

        public HRegion(int row1, int column1, int row2, int column2) => rectangles.Add(new[] { row1, column1, row2, column2 });

        public HRegion ConcatObj(HRegion other) => new HRegion { rectangles = rectangles.Concat(other.rectangles).ToList() };

        /// <summary>
        /// Reading order: rectangles whose rows overlap form a line; lines from top to bottom, each
        /// from left to right.
        /// </summary>
        public HRegion SortRegion(string sortMode, string order, string rowOrCol)
        {
            List<int[]> byRow = rectangles.OrderBy(r => r[0]).ToList();
            HRegion sorted = new HRegion();
            for (int start = 0, end; start < byRow.Count; start = end)
            {
                int bottom = byRow[start][2];
                for (end = start; end < byRow.Count && byRow[end][0] <= bottom; end++)
                    bottom = Math.Max(bottom, byRow[end][2]);
                sorted.rectangles.AddRange(byRow.GetRange(start, end - start).OrderBy(r => r[1]));
            }
            return sorted;
        }
    }

    public class HTuple
    {
        private readonly object[] values;

        public HTuple(params object[] values) => this.values = values;

        public static implicit operator HTuple(string value) => new HTuple(value);

        public static implicit operator string(HTuple tuple) => (string)tuple.values[0];

        /// <summary>
        /// Joins element by element; a single element is joined to each of the other side's.
        /// </summary>
        public static HTuple operator +(HTuple a, HTuple b) =>
            new HTuple(Enumerable.Range(0, Math.Max(a.values.Length, b.values.Length))
                .Select(i => (object)(a.values[Math.Min(i, a.values.Length - 1)] + "" + b.values[Math.Min(i, b.values.Length - 1)])).ToArray());

        public int TupleLength() => values.Length;

        public HTuple TupleSelect(int index) => new HTuple(values[index]);
    }

    /// <summary>
    /// The OCR classifier: one 5x7 glyph a class, each line "class row1 ... row7" with '#' for ink.
    /// </summary>
    [Serializable]
    public class HOCRMlp
    {
        /// <summary>
        /// The class of a region that fits no glyph.
        /// </summary>
        public const string Rejection = "?";
        private string[][] glyphs = new string[0][];

        public void ReadOcrClassMlp(string fileName) =>
            glyphs = File.ReadAllLines(fileName.Replace('\\', Path.DirectorySeparatorChar))
                .Select(line => line.Split(' ')).ToArray();

        /// <summary>
        /// Lays the tight box of each region's dark pixels onto each glyph's own tight box and takes
        /// the glyph with the fewest differing cells; more than a quarter differing is rejected.
        /// </summary>
        public HTuple DoOcrMultiClassMlp(HRegion character, HImage image, out HTuple confidence)
        {
            List<object> classes = new List<object>(), confidences = new List<object>();
            foreach (int[] r in character.rectangles)
            {
                Rectangle ink = Ink(r[0], r[1], r[2], r[3], image.Dark);
                string best = Rejection;
                int fewest = int.MaxValue, cells = 1;
                foreach (string[] glyph in ink.IsEmpty ? new string[0][] : glyphs)
                {
                    Rectangle box = Ink(1, 0, 7, 4, (row, column) => glyph[row][column] == '#');
                    int differing = 0;
                    for (int row = 0; row < box.Height; row++)
                        for (int column = 0; column < box.Width; column++)
                            if ((glyph[box.Y + row][box.X + column] == '#') != image.Dark(
                                ink.Y + (2 * row + 1) * ink.Height / (2 * box.Height),
                                ink.X + (2 * column + 1) * ink.Width / (2 * box.Width)))
                                differing++;
                    if (differing < fewest)
                    {
                        fewest = differing;
                        cells = box.Width * box.Height;
                        best = glyph[0];
                    }
                }
                if (fewest > cells / 4.0)
                    best = Rejection;
                classes.Add(best);
                confidences.Add(best == Rejection ? 0 : 1 - (double)fewest / cells);
            }
            confidence = new HTuple(confidences.ToArray());
            return new HTuple(classes.ToArray());
        }

        /// <summary>
        /// The tight box of the dark cells within rows row1..row2 and columns column1..column2.
        /// </summary>
        private static Rectangle Ink(int row1, int column1, int row2, int column2, Func<int, int, bool> dark)
        {
            int top = int.MaxValue, left = int.MaxValue, bottom = -1, right = -1;
            for (int row = row1; row <= row2; row++)
                for (int column = column1; column <= column2; column++)
                    if (dark(row, column))
                    {
                        top = Math.Min(top, row);
                        left = Math.Min(left, column);
                        bottom = Math.Max(bottom, row);
                        right = Math.Max(right, column);
                    }
            return bottom < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }
    }
}
