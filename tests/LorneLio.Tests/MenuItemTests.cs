/*
 * Paints each shape of dark menu entry into a bitmap and checks its size and the colours of chosen
 * pixels, including while the mouse is over a row. Entry exposes the entry's protected paint and
 * mouse handlers so a test can call them directly. Add puts each entry into one shared context
 * menu, which Dispose releases after each test.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LorneLio.Tests
{
    /// <summary>
    /// What the dark menu entries draw, in each of their shapes, in a menu as a program holds them.
    /// </summary>
    public class MenuItemTests : IDisposable
    {
        private static readonly Color Header = Color.FromArgb(27, 46, 77);
        private static readonly Color Line = Color.FromArgb(58, 78, 112);
        private static readonly Color Normal = Color.FromArgb(8, 28, 62);
        private static readonly Color Hover = Color.FromArgb(74, 90, 118);
        private readonly ContextMenuStrip menu = new ContextMenuStrip();

        /// <summary>
        /// Exists only to reach the entry's protected OnPaint, OnMouseEnter and OnMouseLeave.
        /// </summary>
        private sealed class Entry : cToolStripMenuItem
        {
            public Entry(bool bIsAppName, bool isHorizontal, bool bIsSeperator) : base(bIsAppName, isHorizontal, bIsSeperator)
            {
            }

            public Bitmap PaintToBitmap()
            {
                // The bitmap takes the entry's current size, so its Size is the height each shape
                // is given.
                Bitmap bitmap = new Bitmap(Width, Height);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    OnPaint(new PaintEventArgs(graphics, new Rectangle(Point.Empty, Size)));
                }
                return bitmap;
            }

            public void Enter()
            {
                OnMouseEnter(EventArgs.Empty);
            }

            public void Leave()
            {
                OnMouseLeave(EventArgs.Empty);
            }
        }

        private Entry Add(string text, bool bIsAppName = false, bool isHorizontal = false, bool bIsSeperator = false)
        {
            // Each entry is given sFontSting "A" and added to the menu, so it is painted while
            // owned by a menu.
            Entry entry = new Entry(bIsAppName, isHorizontal, bIsSeperator) { Text = text, sFontSting = "A" };
            menu.Items.Add(entry);
            return entry;
        }

        public void Dispose()
        {
            menu.Dispose();
        }

        private static void AssertColor(Color expected, Bitmap bitmap, int x, int y)
        {
            Color actual = bitmap.GetPixel(x, y);
            // Compares ToArgb values because Color equality also compares names, so a named colour
            // would not equal a pixel read back from a bitmap.
            Assert.True(expected.ToArgb() == actual.ToArgb(), string.Format("({0},{1}) is {2}, not {3}", x, y, actual, expected));
        }

        [Fact]
        public void EachShapePaintsItsColoursAndLines()
        {
            Entry header = Add("Driver updates", bIsAppName: true);
            Entry separator = Add("", bIsSeperator: true);
            Entry row = Add("Scan");
            Entry underlined = Add("Settings", isHorizontal: true);

            Bitmap painted = header.PaintToBitmap();
            Assert.Equal(new Size(240, 60), painted.Size);
            AssertColor(Header, painted, 200, 5);

            // Unlike the 60-high header and the 40-high row, a separator is one pixel high.
            Assert.Equal(new Size(240, 1), separator.PaintToBitmap().Size);

            painted = row.PaintToBitmap();
            Assert.Equal(new Size(240, 40), painted.Size);
            AssertColor(Normal, painted, 200, 5);
            AssertColor(Line, painted, 30, 20);
            AssertColor(Normal, painted, 200, row.ContentRectangle.Bottom - 1);

            painted = underlined.PaintToBitmap();
            // Both rows show Line at (30,20); only the underlined entry also draws Line along the
            // bottom of its content rectangle.
            AssertColor(Line, painted, 30, 20);
            AssertColor(Line, painted, 200, underlined.ContentRectangle.Bottom - 1);
        }

        [Fact]
        public void RowPaintsInTheHoverColourWhileTheMouseIsOverIt()
        {
            Entry row = Add("Scan");

            // The first bitmap is taken between entering and leaving, the second after leaving.
            row.Enter();
            Bitmap hovered = row.PaintToBitmap();
            row.Leave();
            Bitmap left = row.PaintToBitmap();

            AssertColor(Hover, hovered, 200, 5);
            AssertColor(Hover, hovered, 30, 20);
            AssertColor(Normal, left, 200, 5);
        }
    }
}
