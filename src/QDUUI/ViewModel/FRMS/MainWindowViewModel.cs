using QDUUI.Views.Themes.Windows;

namespace QDUUI.ViewModel.FRMS
{
    /// <summary>
    /// The main window's model.
    /// </summary>
    public class MainWindowViewModel : cBaseWindowModel
    {
        private string _VendorLogo;

        public string VendorLogo
        {
            get
            {
                return _VendorLogo;
            }
            set
            {
                _VendorLogo = value;
                this.OnPropertyChanged("VendorLogo");
            }
        }

        /// <summary>
        /// Shows the vendor logo of the current theme again, after the theme is rebuilt.
        /// </summary>
        public void UpdateVendorLogo()
        {
            VendorLogo = FluidDesignUtils.sManufacturerLogo;
        }
    }
}
