using System;
using System.Windows;
using QDUUI.ViewModel.FRMS;
using QDUUI.Views.Themes.Windows;

namespace QDUUI
{
    /// <summary>
    /// The program's start: the theme, then the main window with its model.
    /// </summary>
    public class App : Application
    {
        public static Window oMainWindowReference;

        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Resources["ControlStyle"] = FluidDesignUtils.ControlStyle;
            MainWindowViewModel oModel = new MainWindowViewModel();
            oModel.UpdateVendorLogo();
            oMainWindowReference = new Window { DataContext = oModel };
            app.Run(oMainWindowReference);
        }
    }
}
