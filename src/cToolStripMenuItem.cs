/*
 * A custom WinForms menu item that paints itself in a dark color scheme. Each item shows a glyph
 * string drawn in a font loaded from a file, followed by its text, with optional divider lines.
 * The constructor picks either an app-name header layout or a normal/separator layout. Only normal
 * items get mouse-enter and mouse-leave handlers, which flip bMousehover and the colors. OnPaint
 * reads these flags on every repaint and calls GetFontFamiliy for a fresh glyph font each time,
 * disposing it after drawing.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Drawing;
using LorneLio.Base;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
public class cToolStripMenuItem : System.Windows.Forms.ToolStripMenuItem {
    private bool bMousehover;
    /// <summary>
    /// Glyph text drawn with the private font at the left of the item, in the column before the
    /// vertical divider at x = 30.
    /// </summary>
    public string sFontSting = string.Empty;
    /// <summary>
    /// Enables the divider lines drawn in OnPaint.
    /// </summary>
    public bool bIsDrawLine = true;
    public bool bIsAppName = false;
    public bool isHorizontal = false;
    /// <summary>
    /// Selects a 13.5-point glyph font instead of 12-point. It is set from the constructor's
    /// bIsBoldRequired argument.
    /// </summary>
    public bool isLargeIcon = false;
    private System.Drawing.Color oColorApp = Color.FromArgb(27,46,77);
    private System.Drawing.Color oLineColor = Color.FromArgb(58,78,112);
    private System.Drawing.Color oColorNormal = Color.FromArgb(8,28,62);
    private System.Drawing.Color oColorHover = Color.FromArgb(74,90,118);
    // Loaded once: a font made from the collection needs the collection kept alive.
    private static PrivateFontCollection privateFonts;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Font GetFontFamiliy() {
        // Arial 12 is returned if loading the font file or creating the font throws, so callers
        // always receive a font they must dispose.
        Font myFont = new Font("Arial", 12f);
        try
        {
            // The font file is added only on the first call. Later calls, from any item, reuse the
            // first family in the static collection.
            if (privateFonts == null) {
                privateFonts = new PrivateFontCollection();
                privateFonts.AddFontFile( GlobalObjects.GetFontFilePath());
            }
            Font oFallback = myFont;
            if (isLargeIcon)
                myFont = new Font(privateFonts.Families[0], 13.5f);
            else
                myFont = new Font(privateFonts.Families[0], 12f);
            // The Arial placeholder is disposed only after a replacement was created, so on
            // failure it is the font that gets returned.
            oFallback.Dispose();

        } catch(Exception es)
        {
            System.Diagnostics.Trace.WriteLine(es);
        }
       return myFont;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public cToolStripMenuItem(string sString, Image oImage)
        : base(sString, oImage) {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public cToolStripMenuItem(bool bIsAppName=false, bool isHorizontal = false, bool bIsSeperator=false, bool bIsBoldRequired=false)
        : base()
    {

        this.bIsAppName = bIsAppName;
        this.isHorizontal = isHorizontal;
        // AutoSize is off so the fixed Size set below holds: 240x60 for the app-name header, 240x1
        // for a separator, and 240x40 otherwise.
        this.AutoSize = false;
        this.ForeColor = System.Drawing.Color.White;
        this.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
        if (this.bIsAppName) {
            this.Size = new System.Drawing.Size(240, 60);
            this.BackColor = oColorApp;
            this.Font = new System.Drawing.Font("Arial", 11f, System.Drawing.FontStyle.Bold);
        } else {
            if (bIsSeperator) {
                this.Size = new System.Drawing.Size(240, 1);
            } else {
                this.Size = new System.Drawing.Size(240, 40);
            }
            this.BackColor = oColorNormal;
            this.Font = new System.Drawing.Font("Arial", 10f);
            isLargeIcon = bIsBoldRequired;
            // Hover handling is wired only for non-header items, so the header never changes
            // color.
            this.MouseEnter += new System.EventHandler(this.cToolStripMenuItem_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.cToolStripMenuItem_MouseLeave);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void cToolStripMenuItem_MouseLeave(object sender, EventArgs e) {
        bMousehover = false;
        this.ForeColor = Color.White;
        this.BackColor = oColorNormal;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void cToolStripMenuItem_MouseEnter(object sender, EventArgs e) {
        // OnPaint reads bMousehover to choose the fill color and whether to draw the divider
        // lines.
        bMousehover = true;
        this.ForeColor = Color.FromArgb(0, 120, 214);
        this.BackColor = oColorHover;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {

        try {
            if (this.bIsAppName) {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                if (this.Image != null) {
                    using (System.Drawing.SolidBrush oBrush = new System.Drawing.SolidBrush(oColorApp)) e.Graphics.FillRectangle(oBrush, this.ContentRectangle);
                }
                // The header is filled again after base.OnPaint, which covers the base rendering.
                // It is replaced by a 32x32 icon at (Left+5, Top+10) and the text at Left+40.
                base.OnPaint(e);
                System.Drawing.Graphics oGraphics = e.Graphics;
                using (System.Drawing.SolidBrush oBrush = new System.Drawing.SolidBrush(oColorApp)) e.Graphics.FillRectangle(oBrush, this.ContentRectangle);
                oGraphics.DrawIcon(global::QDUUI.Properties.Resources.application, new System.Drawing.Rectangle(this.ContentRectangle.Left + 5, this.ContentRectangle.Top + 10, 32, 32));
                oGraphics.DrawString(this.Text, this.Font, Brushes.White, new System.Drawing.Point(this.ContentRectangle.Left + 40, this.ContentRectangle.Top + 15));
            } else {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                if (this.Image != null) {
                    using (System.Drawing.SolidBrush oBrush = new System.Drawing.SolidBrush(oColorNormal)) e.Graphics.FillRectangle(oBrush, this.ContentRectangle);
                }
                base.OnPaint(e);
                System.Drawing.Graphics oGraphics = e.Graphics;
                if (this.Image == null) {
                    if (bIsDrawLine)
                        using (System.Drawing.Pen oPen = new System.Drawing.Pen(this.oLineColor)) oGraphics.DrawLine(oPen, new System.Drawing.Point(this.ContentRectangle.Left, this.ContentRectangle.Bottom - 1), new System.Drawing.Point(this.ContentRectangle.Right, this.ContentRectangle.Bottom - 1));
                }
                // Both branches refill the whole ContentRectangle after base.OnPaint, hiding what
                // the base drew. They then place the glyph at Left+3 and the text at Left+35,
                // which leaves a 32-pixel glyph column.
                if (bMousehover) {
                    using (System.Drawing.SolidBrush oBrush = new System.Drawing.SolidBrush(oColorHover)) e.Graphics.FillRectangle(oBrush, this.ContentRectangle);
                    
                     using (Font oGlyphFont = GetFontFamiliy()) oGraphics.DrawString(this.sFontSting, oGlyphFont, Brushes.White, new System.Drawing.Point(this.ContentRectangle.Left + 3, this.ContentRectangle.Top + 10));
                    oGraphics.DrawString(this.Text, this.Font, Brushes.White, new System.Drawing.Point(this.ContentRectangle.Left + 35, this.ContentRectangle.Top + 8));

                } else {
                    using (System.Drawing.SolidBrush oBrush = new System.Drawing.SolidBrush(oColorNormal)) e.Graphics.FillRectangle(oBrush, this.ContentRectangle);
                    using (Font oGlyphFont = GetFontFamiliy()) oGraphics.DrawString(this.sFontSting, oGlyphFont, Brushes.White, new System.Drawing.Point(this.ContentRectangle.Left + 3, this.ContentRectangle.Top + 10));
                    oGraphics.DrawString(this.Text, this.Font, Brushes.White, new System.Drawing.Point(this.ContentRectangle.Left + 35, this.ContentRectangle.Top + 8));

                    if (bIsDrawLine)
                    {
                        using (var oPen = new System.Drawing.Pen(oLineColor))
                        {
                            // The vertical divider uses fixed item coordinates (x = 30, y = 0 to
                            // 240) that do not depend on ContentRectangle.
                            e.Graphics.DrawLine(oPen, new System.Drawing.Point(30, 0), new System.Drawing.Point(30, 240));
                            if (this.isHorizontal)
                            {
                                e.Graphics.DrawLine(oPen, new System.Drawing.Point(this.ContentRectangle.Left + 29, this.ContentRectangle.Bottom - 1), new System.Drawing.Point(this.ContentRectangle.Right, this.ContentRectangle.Bottom - 1));
                            }
                        }

                    }
                }
            }
        } catch (Exception es) {
            // Paint errors are logged and swallowed, so a failing repaint leaves the item partly
            // drawn instead of propagating the exception.
            GlobalObjects.AppLogger.LogException("cToolStripMenuItem.OnPaint", es);
        }
    }
}
