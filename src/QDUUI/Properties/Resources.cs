/*
 * Builds the program icon from an embedded resource stream; each read of application creates a new
 * Icon.
 */
using System.Drawing;

namespace QDUUI.Properties
{
    internal static class Resources
    {
        /// <summary>The program's icon.</summary>
        internal static Icon application
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("QDUUI.Properties.application.ico")); }
        }
    }
}
