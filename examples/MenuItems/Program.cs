using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A window whose menu holds the dark entries as the program builds them: the application
/// header, a separator and a few rows. The menu stays open until the window is closed.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        Form form = new Form { Text = "Menu entries", ClientSize = new Size(300, 300) };
        MenuStrip strip = new MenuStrip();
        ToolStripMenuItem menu = new ToolStripMenuItem("Menu");
        menu.DropDownItems.Add(new cToolStripMenuItem(true) { Text = "Driver updates" });
        menu.DropDownItems.Add(new cToolStripMenuItem(false, false, true));
        menu.DropDownItems.Add(new cToolStripMenuItem(false, true) { Text = "Scan for drivers", sFontSting = "\u21BB" });
        menu.DropDownItems.Add(new cToolStripMenuItem(false, true) { Text = "Back up drivers", sFontSting = "\u2193" });
        menu.DropDownItems.Add(new cToolStripMenuItem(false, true) { Text = "Settings", sFontSting = "\u2699" });
        menu.DropDownItems.Add(new cToolStripMenuItem() { Text = "Exit", sFontSting = "\u2715" });
        menu.DropDown.AutoClose = false;
        strip.Items.Add(menu);
        form.MainMenuStrip = strip;
        form.Controls.Add(strip);
        form.Shown += (sender, e) => menu.ShowDropDown();
        Application.Run(form);
    }
}
