/*
 * Builds one process-wide palette of brushes, colors and flags on a shared cControlStyle object,
 * and tints a logo image with the accent color. The static constructor creates that object, fills
 * it through SetControlsStyle and subscribes to Windows user-preference changes. Each such change
 * reapplies the palette, asks the main window's view model to refresh its vendor logo, and
 * re-tints the money-back logo through ImageColorChange. Tinting runs from a WPF BitmapImage to
 * raw pixel bytes, a GDI+ bitmap, the ChangeToColor color matrix and an HBITMAP, and ends as a
 * BitmapSource stored in ControlStyle.ImageColour. ImageColorChange reads AccentBkgColor, so
 * SetControlsStyle has to run before it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using LorneLio.Base;
using QDUUI.Common;
using QDUUI.Views.Themes.Windows.Controls;
using FR = LorneLio.Base.ResourceHandler.Strings.OOBE;


namespace QDUUI.Views.Themes.Windows
{
    /// <summary>
    /// Almost all state here is static and shared across the process. Instances carry only their
    /// own DependencyObject, and the shared palette is reached through the static ControlStyle
    /// property.
    /// </summary>
    public class FluidDesignUtils : NotifyPropertyChange
    {
        #region Constructor
        /// <summary>
        /// Creating an instance only allocates the per-instance DependencyObject. The static
        /// constructor has already built and filled ControlStyle before this body runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FluidDesignUtils()
        {
            // Init variables
            this.dbObject = new DependencyObject();
        }
        #endregion

        #region Private Member Variables
        /// <summary>
        /// Per-instance object set once in the instance constructor. Nothing else in this class
        /// reads it.
        /// </summary>
        private DependencyObject dbObject;
        #endregion

        #region public Member variables
        /// <summary>
        /// Backing store for ControlStyle, assigned in the static constructor. It is public, so
        /// code elsewhere could replace the object that every style reader sees.
        /// </summary>
        public static cControlStyle _cControlStyle;
        /// <summary>
        /// Read-only accessor over the static field. It returns the same object each time, so
        /// callers change its members and never swap the object itself.
        /// </summary>
        public static cControlStyle ControlStyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _cControlStyle;
            }
        }

        /// <summary>
        /// Passed by ref to the DWM ordinal export, so the order and count of these seven 32-bit
        /// fields must stay as they are. A struct's default sequential layout is what lets the
        /// native side fill them in place.
        /// </summary>
        public struct DWMCOLORIZATIONcolors
        {
            public uint ColorizationColor, ColorizationAfterglow, ColorizationColorBalance,
            ColorizationAfterglowBalance, ColorizationBlurBalance,
            ColorizationGlassReflectionIntensity, ColorizationOpaqueBlend;
        }
        // COLORIZATION function, gets the current Windows 7 Glass colors
        [DllImport("dwmapi.dll", EntryPoint = "#127")]
        internal static extern void DwmGetColorizationParameters(ref DWMCOLORIZATIONcolors colors);
        /// <summary>
        /// Frees a GDI handle. ImageColorChange calls it on the HBITMAP from Bitmap.GetHbitmap,
        /// which would otherwise stay allocated after being copied into a BitmapSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);
        #endregion



        //First time class instance created
        [MethodImpl(MethodImplOptions.NoInlining)]
        static FluidDesignUtils()
        {
            // Set before the try block, so this field gets its value even if building the style
            // object fails.
            sManufacturerLogo = string.Empty;

            // Any failure here is logged and not rethrown, so the type initializer still
            // completes. ControlStyle then holds whatever state was reached before the exception.
            try
            {
                // Must come before the next two lines, because both write through ControlStyle,
                // which returns this field.
                _cControlStyle = new cControlStyle();
                // Builds the logo location from a format string and one argument. ImageColorChange
                // later loads it as an absolute URI, so the formatted result has to be absolute.
                ControlStyle.MoneyBackLogo = string.Format(FR.strImage_money_back_popup256, FR.driver_install_normal);
                // The first fill of the palette. It runs once here and again on every
                // user-preference change.
                SetControlsStyle();
                // Static event subscription made once per process, since a static constructor runs
                // only once. The handler is never removed in this class.
                SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            }
            catch (Exception ex)
            {
                // The context key comes from the OOBE resource strings, so the log entry names
                // where the failure occurred.
                GlobalObjects.AppLogger.LogException(FR.construct, ex);
            }
        }



        /// <summary>
        /// Reapplies the palette, then refreshes the logos in this order, because ImageColorChange
        /// reads AccentBkgColor as rewritten by SetControlsStyle. If the DataContext cast fails,
        /// the exception skips the logo re-tint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Any exception is caught and dropped without logging, so a failed refresh leaves the
            // earlier brushes and image in place.
            try
            {
                // Rewrites every palette member. Members chosen by bIswindowActive take whatever
                // that flag holds at this moment.
                SetControlsStyle();
                // Update image if it is dependent on color
                ((QDUUI.ViewModel.FRMS.MainWindowViewModel)App.oMainWindowReference.DataContext).UpdateVendorLogo();
                // Re-tints the same money-back logo that the static constructor set, and stores
                // the result in ControlStyle.ImageColour.
                ImageColorChange(ControlStyle.MoneyBackLogo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The static constructor sets this before anything else in the type.
        /// </summary>
        public static string sManufacturerLogo;

        /// <summary>
        /// Writes a fixed palette into the shared style object, and later assignments win.
        /// AccentBkgColor is set at both 109 and 116, DriverResultTextColor at 136 and 195,
        /// textFontColor at 157 and 161, ButtonPressBkgColor at 187 and 215, labelTabPartican at
        /// 151 and 266, and TabcontrolBackground at 281 and 290. The bTheme argument does not
        /// change what is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetControlsStyle(bool bTheme = true)
        {
            // A failure partway through leaves the members already written with their new brushes.
            // Members after that point keep whatever the previous call gave them.
            try
            {
                // This shared converter is used only at 281. Every other conversion creates its
                // own BrushConverter.
                BrushConverter oBrushConverter = new BrushConverter();

                // The flags are set first because the conditional assignments from 266 onward read
                // bDarkTheme. bDarkTheme is false here, so every inactive-window branch takes its
                // final alternative.
                ControlStyle.bCustomTheme = true;
                ControlStyle.bCustomTheme_HightContrast = false;
                ControlStyle.bSearchButton = false;
                ControlStyle.bDarkTheme = false;

                // A chained assignment gives both properties the same brush instance, not two
                // equal brushes.
                ControlStyle.TreeViewSelectedBg =
                ControlStyle.AccentBkgColor =(SolidColorBrush)new BrushConverter().ConvertFrom("#1368DE");
                ControlStyle.ToggleButtonSelectedBkgColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#1368DE");
                ControlStyle.CheckboxBkgColor =
                ControlStyle.CheckboxBkgColorI =(SolidColorBrush)new BrushConverter().ConvertFrom("#1368DE");


                // This overwrites the AccentBkgColor set at 109, and it is the brush
                // ImageColorChange uses as the tint color.
                ControlStyle.AccentBkgColor =
                ControlStyle.AccentImageColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#1368DE");
                ControlStyle.Close_ButtonBkg_MouseOver = new SolidColorBrush(System.Windows.Media.Colors.Red);

                // RightTickBkg and CrossTickBKg share one brush instance, and so do CloseButtonBkg
                // and SearchTextCurshorColor on the next line.
                ControlStyle.RightTickBkg = ControlStyle.CrossTickBKg = new SolidColorBrush(System.Windows.Media.Colors.White);
                ControlStyle.CloseButtonBkg = ControlStyle.SearchTextCurshorColor = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                ControlStyle.CheckboxTickColor = new SolidColorBrush(System.Windows.Media.Colors.White);

                // Five properties end up sharing one brush converted from the same hex string.
                ControlStyle.OverViewHoverIcon_textFontColor =
                ControlStyle.MainBorderBrushColor = ControlStyle.ActionBgColorMouseOver = ControlStyle.MainBorderBrushColor_Nag =
                    ControlStyle.PrograssBarForGround = (SolidColorBrush)new BrushConverter().ConvertFrom("#0E223C");


                ControlStyle.MainBorderBrushColor_Commoun =
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#1368DE");

                ControlStyle.SettingDriverProBg =
                    (SolidColorBrush)new BrushConverter().ConvertFrom("#0E223C");
                ControlStyle.BorderColorSettingTab_Selected =
                (SolidColorBrush)new BrushConverter().ConvertFrom("#1368DE");
                // DriverResultTextColor is replaced at 195. Only DriverResultIconColor keeps this
                // brush.
                ControlStyle.DriverResultTextColor = ControlStyle.DriverResultIconColor =
                (SolidColorBrush)new BrushConverter().ConvertFrom("#2ECC8B");
                ControlStyle.IsTheamShowDarkLight = false;         // set true to show the light and Dark toggle button
                ControlStyle.IssuesCountForGround =
                (SolidColorBrush)new BrushConverter().ConvertFrom("#F7913F");
                ControlStyle.CrossTickForground =
                (SolidColorBrush)new BrushConverter().ConvertFrom("#2277D6");
                ControlStyle.RightTickForground =
                (SolidColorBrush)new BrushConverter().ConvertFrom("#2ECC8B");      // Tick color green
                ControlStyle.WarningTickForground = new SolidColorBrush(System.Windows.Media.Colors.Orange);
                ControlStyle.GridBackColorII = ControlStyle.WarningTick_BorBgColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                ControlStyle.GridBackColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFF3F3");

                ControlStyle.ToggleButtonBkgColor = ControlStyle.LightDarkModeBKg = new SolidColorBrush(System.Windows.Media.Colors.Black);
                ControlStyle.LightDarkModeColor = System.Windows.Media.Colors.Black;
                ControlStyle.labelTabPartican = new SolidColorBrush(Colors.Transparent);
                //---------------------End of color-------------------------// 

                // Text Color

                ControlStyle.OverViewHoverMan_textFontColor = ControlStyle.OverViewHover_textFontColor =
                ControlStyle.OverView_textFontColor = ControlStyle.textFontColor = new SolidColorBrush(Colors.White);
                // A new brush instance, separate from the textFontColor group above, although the
                // color is the same.
                ControlStyle.HeaderTitleArroBgColor = new SolidColorBrush(Colors.White);

                ControlStyle.textBackGroundColor = ControlStyle.SearchTextFocusBkgColor = ControlStyle.textBackGroundColorGen = new SolidColorBrush(Colors.White);
                // Replaces the textFontColor brush from 157. The four properties chained there
                // keep the older instance.
                ControlStyle.RadioBtnNormalBorderColor = ControlStyle.textFontColor = new SolidColorBrush(Colors.White);


                // These four share the textFontColor instance assigned at 161. Moving this line
                // above 161 would give them the brush from 157 instead.
                ControlStyle.IsUnChecked_ToggleButtonBorderColor = ControlStyle.IsChecked_ToggleButtonThumbCenterColor =
                    ControlStyle.ToggleButtonTextColor = ControlStyle.ToggleButtonThumbColor = ControlStyle.textFontColor;

                // An opacity factor from 0 to 1 for the search text grid background.
                ControlStyle.SearchText_grd_BG_Opacity = 0.6;
                ControlStyle.SearchTextBkgColor = ControlStyle.SearchTextFocusBkgColor_IsMouseOver = (SolidColorBrush)new BrushConverter().ConvertFrom("#00000000");   // Search text box background color
                ControlStyle.textFontColorGen = new SolidColorBrush(Colors.Black);
                // ColorConverter yields a Color, not a brush, because LightDarkColor holds a plain
                // Color.
                ControlStyle.LightDarkColor = (Color)ColorConverter.ConvertFromString("#FFF3F3");
                ControlStyle.textFontColorI = new SolidColorBrush(Colors.White);
                ControlStyle.textFontColor_Activation = new SolidColorBrush(Colors.White);                                                                   //Activation Text font color
                ControlStyle.HeaderArroForground = new SolidColorBrush(Colors.Black);
                ControlStyle.ActivationButton_TextMouseOver = new SolidColorBrush(Colors.White);
                ControlStyle.SystemDevice_TextMouseOver = new SolidColorBrush(Colors.White);
                ControlStyle.textFontColorSettingTab_Selected = new SolidColorBrush(Colors.White);
                ControlStyle.TabItemSelectedBackground = new SolidColorBrush(Colors.Black);
                // FromRgb always sets alpha to 255, so the result is fully opaque.
                ControlStyle.TabItemHoverBackground = new SolidColorBrush(Color.FromRgb(25, 25, 25));
                ControlStyle.TabItemNormalHoverForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));
                ControlStyle.TabItem_HoverFocusRect = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CCCCCC"));

                // Button Color
                ControlStyle.ButtonSearchNormalBkgColor = new SolidColorBrush(Colors.Transparent);
                // Also built with FromRgb, so it is opaque.
                ControlStyle.ButtonNormalBkgColor = new SolidColorBrush(Color.FromRgb(84, 104, 137));
                ControlStyle.ButtonBorderPressColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#092432"));
                ControlStyle.OverViewButton_BorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3C536B"));
                ControlStyle.ButtonPressBkgColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3C536B"));
                ControlStyle.ButtonHoverBkgColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));
                ControlStyle.ButtonHoverForgrndColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));   // When mouse hovering on each button
                ControlStyle.WaterMarkForground = ControlStyle.ButtonBorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3C536B"));
                ControlStyle.ButtonForgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));
                // A zero border thickness on all four sides for the normal button style.
                ControlStyle.Button_BorderThickness = new Thickness(0);


                // Overrides the DriverResultTextColor from 136, and shares the new brush with
                // OverViewHoverDesc_textFontColor.
                ControlStyle.DriverResultTextColor = ControlStyle.OverViewHoverDesc_textFontColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F7F2EF"));
                ControlStyle.DesableForgBorderCol = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6A7E94"));
                ControlStyle.CloseButton_WhiteColor = new SolidColorBrush(Colors.White);

                // Radio Button Gen
                ControlStyle.ButtonNormalBkgColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E223C"));             // Normal
                ControlStyle.ButtonHoverBkgColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A428A"));             // Hover
                ControlStyle.ButtonPressBkgColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D1F45"));             // Press
                ControlStyle.ButtonForgrndColorBlue = ControlStyle.ButtonHoverForgrndColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));
                ControlStyle.ButtonBorderColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#27EED4"));                    // Border Color
                // Derived rather than literal: the hover background hex is passed through
                // ChangeLightness with a coefficient of 0.1, so it moves with the base color if
                // the base changes.
                ControlStyle.ButtonBorderColorHoverBlue = new SolidColorBrush(ChangeLightness((Color)ColorConverter.ConvertFromString("#1A428A"), 0.1F));
                ControlStyle.ButtonForgroundColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));
                ControlStyle.Button_BorderThicknessBlue = new Thickness(0);
                ControlStyle.DesableForgBorderColBlue = new SolidColorBrush(Colors.DimGray);
                ControlStyle.ButtonPressForgrndColorBlue = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));
                ControlStyle.CheckBoxForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE"));
                ControlStyle.CheckboxBkgCheckHoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A2353"));

                // Combo Gen

                ControlStyle.OverViewButton_Press = ControlStyle.ButtonPressBkgColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3C536B"));
                ControlStyle.ComboNormalBkgColor = new SolidColorBrush(Colors.Transparent);
                ControlStyle.ComboHoverBkgColor = new SolidColorBrush(Colors.Transparent);

                // Opaque color from three byte channels.
                ControlStyle.ComboBoxItemBackColor = new SolidColorBrush(Color.FromRgb(8, 28, 61));
                ControlStyle.ComboBoxBorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3C536B"));
                ControlStyle.ComboBoxBorderColorMouseOver = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F2C3E"));
                ControlStyle.ComboBoxItemHoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));  //when item is hoverd 
                ControlStyle.ComboBoxItemSelectedColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));    //when item is selected


                //Tab Control
                ControlStyle.TabButtonMouseOver = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1D3C48"));

                // The alternate-row and selected-row backgrounds share one instance.
                ControlStyle.ListViewAlterNetRowBg = ControlStyle.ListViewSelectionRowBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D394C"));
                ControlStyle.OverView_ChartGridBg = ControlStyle.OverViewButton = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E223C"));
                ControlStyle.BorderColorSettingTab_Bootom = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F2C3E")); // Bottom Border of Setting Tab and Handle Session tab
                ControlStyle.ListViewHeadeBg = new SolidColorBrush(Color.FromRgb(51, 71, 105));
                ControlStyle.textFontReadOnlyColor = new SolidColorBrush(Colors.DimGray);

                // Radio Button Gen
                ControlStyle.RadioBtnBkgColor =
                new SolidColorBrush(Colors.Black);
                ControlStyle.RadioBtnSelBorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));
                // Three more properties take the same textFontColor instance set at 161.
                ControlStyle.RadioBtnInnerCircleColor = ControlStyle.RadioBtnTextColor = ControlStyle.CheckboxForegroundColor = ControlStyle.textFontColor;
                ControlStyle.IsCheckMouseOver_RadioBtnBkgColor = new SolidColorBrush(Colors.Black);
                ControlStyle.IsCheckMouseOver_RadioBtnSelBorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));
                ControlStyle.IsCheckMouseOver_RadioBtnInnerCircleColor = new SolidColorBrush(Colors.White);
                ControlStyle.IsCheckMouseOverFalse_RadioBtnSelBorderColor = new SolidColorBrush(Colors.White);
                ControlStyle.CheckboxTickColor_MouseOverFalse = new SolidColorBrush(Colors.White);
                ControlStyle.Scan_Backup_Restore_ForGroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F2C3E"));
                ControlStyle.textBorderKeyFocusGen = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));
                ControlStyle.HyperlinkForGroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1db954"));
                ControlStyle.HyperlinkMouseOverColor = new SolidColorBrush(Colors.DarkGray);
                ControlStyle.HyperlinkPressColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0b7a34"));
                ControlStyle.Vertical_ScrollBarThumbBkg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#393B40"));

                ControlStyle.textBorderNormalGen = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3C536B"));
                ControlStyle.textBorderHoverGen = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A2353"));
                ControlStyle.SliderRightBgColor = new SolidColorBrush(Colors.Black);
                ControlStyle.SliderButton_HoverBgColor = new SolidColorBrush(Color.FromRgb(51, 71, 105));
                ControlStyle.SliderButton_ForgroundColor = new SolidColorBrush(Colors.White);
                ControlStyle.SliderButton_HoverForgroundColor = new SolidColorBrush(Colors.White);
                // An eight-digit hex string, so the first byte pair is taken as alpha, which gives
                // a semi-transparent grid.
                ControlStyle.MainGridTransparentColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#80808080"));               // Color of the transparent grid

                ControlStyle.GlowTabMouseHoverOpacity = 0.8;
                ControlStyle.GlowTabMouseHoverRadius = 100;
                ControlStyle.TabItemHoverBorder = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6A7E94"));



                // Active window gives Transparent. Otherwise the brush depends on bDarkTheme,
                // which 107 set false, so an inactive window gets White. TabcontrolBackground at
                // 281 reads this value, so 266 must run first.
                ControlStyle.labelTabPartican = ControlStyle.bIswindowActive ? new SolidColorBrush(Colors.Transparent) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.White);
                // Both inactive alternatives produce White, so bDarkTheme has no effect on this
                // member.
                ControlStyle.HeaderBack_ButtonTextNormal = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.White);
                ControlStyle.ActiveTitleBkgColor = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E223C")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.White);
                ControlStyle.ActiveTitleBkgColor_Nag = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E223C"));

                // Three properties share the single brush chosen by the window-active test.
                ControlStyle.HeaderTitleForground =
                ControlStyle.Min_ButtonTextMouseOver =
                ControlStyle.Min_ButtonTextMouseOverFalse = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.White);  // Header title
                ControlStyle.HeaderTitleForground_Nag = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.Black);   // Header title
                ControlStyle.HeaderButtonBkg = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E223C")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.White); // Header bar
                ControlStyle.HeaderButtonTextNormal = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.Black);   // Min, Max, Close Text color
                // Lightened by 0.2 whether or not the window is active, unlike the header brushes
                // around it.
                ControlStyle.HeaderButtonHoverBkg = new SolidColorBrush(ChangeLightness((Color)ColorConverter.ConvertFromString("#0E223C"), 0.2F));
                ControlStyle.HeaderButtonTextHover = new SolidColorBrush(Colors.White);   // Min, Max, Close Text color


                ControlStyle.TabcontrolBackground = ControlStyle.bIswindowActive ? (SolidColorBrush)oBrushConverter.ConvertFromString(ControlStyle.labelTabPartican.ToString()) : ControlStyle.bDarkTheme ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#373737")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FAF8F8"));
                ControlStyle.HeaderBack_ButtonBkg = ControlStyle.bIswindowActive ? new SolidColorBrush(ChangeDarkness((Color)ColorConverter.ConvertFromString("#0E223C"), 0.1F)) : ControlStyle.bDarkTheme ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#373737")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FAF8F8")); // Header Back and MinimizeClose Header bar
                // All three alternatives give the same value. ChangeDarkness with a coefficient of
                // 0 is passed straight through to ControlPaint.Dark.
                ControlStyle.HeaderBack_ButtonHoverBkg = ControlStyle.bIswindowActive ? new SolidColorBrush(ChangeDarkness((Color)ColorConverter.ConvertFromString("#0E223C"), 0F)) : ControlStyle.bDarkTheme ? new SolidColorBrush(ChangeDarkness((Color)ColorConverter.ConvertFromString("#0E223C"), 0F)) : new SolidColorBrush(ChangeDarkness((Color)ColorConverter.ConvertFromString("#0E223C"), 0F)); // Header Back and MinimizeClose when hover
                ControlStyle.OverView_textFontColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                ControlStyle.Min_ButtonHoverBkg = ControlStyle.bIswindowActive ? new SolidColorBrush(ChangeDarkness((Color)ColorConverter.ConvertFromString("#0E223C"), 0.1F)) : ControlStyle.bDarkTheme ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#373737")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FAF8F8")); // Header Back and MinimizeClose when hover
                ControlStyle.HeaderBack_ButtonTextMouseOver = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.Black);

                // This same value is assigned again at 291, so the later write is the one that
                // stays.
                ControlStyle.bIswindowActiveBorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));

                // Final TabcontrolBackground: Transparent when the window is active. Otherwise it
                // chooses between two hex values by bDarkTheme, which is false here.
                ControlStyle.TabcontrolBackground = ControlStyle.bIswindowActive ? new SolidColorBrush(Colors.Transparent) : ControlStyle.bDarkTheme ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#373737")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FAF8F8"));
                ControlStyle.bIswindowActiveBorderColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1368DE"));
                ControlStyle.Close_ButtonTextMouseOver = ControlStyle.bIswindowActive ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F1EE")) : ControlStyle.bDarkTheme ? new SolidColorBrush(System.Windows.Media.Colors.White) : new SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            catch (Exception Ex)
            {
                // Logged with a fixed resource key and not rethrown, so callers cannot tell that
                // the palette is incomplete.
                GlobalObjects.AppLogger.LogException(FR.SetControlsStyle_Line, Ex);
            }
        }


        //Call this function to get the current windows 7 glass color
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color GetWindowColorizationColor(bool opaque)
        {
            // Zeroed first, so any field the native call leaves untouched reads as 0.
            DWMCOLORIZATIONcolors parameters = new DWMCOLORIZATIONcolors();
            // Calls the dwmapi export by ordinal, filling the struct in place.
            DwmGetColorizationParameters(ref parameters);
            // Unpacks ColorizationAfterglow as packed 0xAARRGGBB; each byte cast keeps only the
            // low eight bits after the shift. For example, 0x80112233 gives A=128, R=17, G=34 and
            // B=51. With opaque true, A becomes 255 and the stored alpha is ignored.
            Color color = Color.FromArgb(
                (opaque ? (byte)255 : (byte)(parameters.ColorizationAfterglow >> 24)),
                (byte)(parameters.ColorizationAfterglow >> 16),
                (byte)(parameters.ColorizationAfterglow >> 8),
                (byte)parameters.ColorizationAfterglow);
            // Near-white values, with all three channels at 250 or above, are replaced by a fixed
            // color. For example, 252/251/255 qualifies, while 252/240/255 does not because G is
            // below 250.
            if (color.R >= 250 && color.G >= 250 && color.B >= 250)
            {
                // A six-digit hex string gives alpha 255, so the replacement is opaque even when
                // opaque was false.
                color = (Color)ColorConverter.ConvertFromString("#F4F4F5");
            }
            else if (color.R <= 30 && color.G <= 30 && color.B <= 30)
            {
                // Reached only when all three channels are 30 or below. The earlier 17/34/51
                // example fails on G and returns unchanged.
                color = (Color)ColorConverter.ConvertFromString("#202020");
            }
            return color;
        }

        /// <summary>
        /// Converts a WPF Color to a System.Drawing color, lightens it with WinForms
        /// ControlPaint.Light using coef as that method's percentage, and converts back. Alpha
        /// passes through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color ChangeLightness(Color color, float coef)
        {
            System.Drawing.Color newColor = System.Windows.Forms.ControlPaint.Light(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), coef);
            return Color.FromArgb(newColor.A, newColor.R, newColor.G, newColor.B);
        }

        /// <summary>
        /// The same round trip as ChangeLightness but through ControlPaint.Dark. The palette calls
        /// it with 0.1 and with 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color ChangeDarkness(Color color, float coef)
        {
            System.Drawing.Color newColor = System.Windows.Forms.ControlPaint.Dark(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), coef);
            return Color.FromArgb(newColor.A, newColor.R, newColor.G, newColor.B);
        }

        /// <summary>
        /// Returns a new bitmap of the same size in which every pixel takes c's red, green and blue
        /// but keeps its own alpha, so the shape's outline survives while its colors are replaced.
        /// c's own alpha is not used. The caller owns and must dispose both the input and the
        /// returned bitmap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Bitmap ChangeToColor(System.Drawing.Bitmap bmp, System.Drawing.Color c)
        {
            // A fresh target bitmap, leaving the source pixels untouched.
            System.Drawing.Bitmap bmpout = new System.Drawing.Bitmap(bmp.Width, bmp.Height);
            using (var gfx = System.Drawing.Graphics.FromImage(bmpout))
            {
                //Instead of extracting the color let's use our own color:  
                float Pr_cl = (float)c.R / 255;
                // Channels are scaled to 0 to 1 because a ColorMatrix works on fractions. For
                // example, c.G = 104 gives about 0.408, which renders back as 104.
                float Pg_cl = (float)c.G / 255;
                float Pb_cl = (float)c.B / 255;
                // A pixel row vector [r g b a 1] times this matrix: the three zero rows discard
                // the source color, row four copies alpha through, and row five adds the fixed RGB
                // fractions. Each output pixel is therefore (c.R, c.G, c.B, original alpha).
                System.Drawing.Imaging.ColorMatrix clsClrMx = new System.Drawing.Imaging.ColorMatrix(new System.Single[][] {
                new System.Single[] {0, 0, 0, 0, 0},
                new System.Single[] {0, 0, 0, 0, 0},
                new System.Single[] {0, 0, 0, 0, 0},
                new System.Single[] {0, 0, 0, 1, 0},
                new System.Single[] {Pr_cl, Pg_cl, Pb_cl, 0, 1} });

                //New instance of ImageAttributes to handle the applying process:  
                using (System.Drawing.Imaging.ImageAttributes imAttrs = new System.Drawing.Imaging.ImageAttributes())
                {
                    //Update the image attributes with our color matrix:  
                    imAttrs.SetColorMatrix(clsClrMx);

                    //Draw the original image on the new image one using the     
                    //image attributes to filter(recolor) the image while rendring:  
                    gfx.DrawImage(bmp, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, System.Drawing.GraphicsUnit.Pixel, imAttrs);
                }
            }
            // The Graphics object is disposed before return, so drawing into bmpout is finished.
            return bmpout;
        }


        /// <summary>
        /// Moves a WPF image into GDI+ by encoding it as BMP into memory and loading that stream as
        /// a Bitmap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            // The stream lives only inside this block, which is why the result is copied before
            // the block ends.
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                // A GDI+ Bitmap loaded from a stream needs that stream for as long as it lives, so
                // this one cannot be returned directly.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                // The copy constructor produces a bitmap with no tie to outStream, so it stays
                // valid after the using block disposes the stream.
                return new System.Drawing.Bitmap(bitmap);
            }
        }


        /// <summary>
        /// Loads ImageLogo, copies its pixels into a 32bpp ARGB GDI+ bitmap, tints it with the
        /// current AccentBkgColor through ChangeToColor, and stores the result in
        /// ControlStyle.ImageColour. A load or conversion failure is logged, and ImageColour keeps
        /// its previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImageColorChange(string ImageLogo)
        {
            // A relative or invalid path throws inside this block and ends up in the log rather
            // than at the caller.
            try
            {
                // Before changing color
                BitmapImage bitmapImageBefore = new BitmapImage(new Uri(ImageLogo, UriKind.Absolute));
                // Four bytes per pixel, matching the Format32bppArgb bitmap below. For example, a
                // 256-pixel-wide image gives a stride of 1024, and 256 rows need 262,144 bytes.
                int stride = bitmapImageBefore.PixelWidth * 4;
                // Sized for whole rows with no padding, the same total length later copied into
                // the locked bits.
                byte[] pixels = new byte[stride * bitmapImageBefore.PixelHeight];
                // Int32Rect is not passed, so the whole image is copied.
                bitmapImageBefore.CopyPixels(pixels, stride, 0);

                //Extracting image properties:
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bitmapImageBefore.PixelWidth, bitmapImageBefore.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Locked write-only, since the bytes are only pushed in. For 32bpp the locked
                // stride equals width times four, so the flat array lines up row for row.
                System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
                // Copies the entire byte array straight to the bitmap's first scan line. This
                // depends on the stride equality noted above.
                System.Runtime.InteropServices.Marshal.Copy(pixels, 0, bmpData.Scan0, pixels.Length);
                // Must come before ChangeToColor draws from bmp, because a locked bitmap cannot be
                // drawn.
                bmp.UnlockBits(bmpData);

                //Fall back to the default color:  
                System.Drawing.Color _clr = System.Drawing.Color.FromArgb(ControlStyle.AccentBkgColor.Color.A, ControlStyle.AccentBkgColor.Color.R, ControlStyle.AccentBkgColor.Color.G, ControlStyle.AccentBkgColor.Color.B);
                // Keeps the pre-tint bitmap so it can be disposed once bmp points at the tinted
                // copy.
                System.Drawing.Bitmap bmpOriginal = bmp;
                bmp = ChangeToColor(bmp, _clr);
                // The source bitmap is no longer needed after ChangeToColor returns its own new
                // bitmap.
                bmpOriginal.Dispose();

                // After changing color
                // Int32Rect.Empty takes the whole bitmap. The resulting BitmapSource is what
                // bindings to ImageColour see.
                // The BitmapSource holds its own copy, so the GDI bitmap and the recoloured
                // bitmap are released once it is made.
                IntPtr hBitmap = bmp.GetHbitmap();
                // Passing IntPtr.Zero gives no palette. The conversion uses the HBITMAP's pixels.
                ControlStyle.ImageColour = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                // Must come after CreateBitmapSourceFromHBitmap, because the handle is read during
                // that call.
                DeleteObject(hBitmap);
                bmp.Dispose();
            }
            catch (Exception Ex)
            {
                // Logged with an empty context key, unlike the other handlers in this class.
                // Objects created before the failure are not disposed on this path.
                GlobalObjects.AppLogger.LogException("", Ex);
            }
        }
    }
}
