/*
 * Holds the theme values as properties that all read and write one dictionary, keyed by each
 * property's own name. A getter returns its type's default until its setter has run once, so unset
 * brushes, images and strings read as null, bools as false and doubles as 0.0. Each setter stores
 * the value and raises PropertyChanged under that same name, so the stored key and the announced
 * name always agree. No property is computed from another. Only assignment sends a notice;
 * changing a value that is already stored, such as the Color of a stored brush, does not pass
 * through Set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QDUUI.Common;

namespace QDUUI.Views.Themes.Windows.Controls
{
    /// <summary>
    /// The theme's colours and sizes that the styles bind to; FluidDesignUtils fills them, and each
    /// change is announced so that bound styles refresh.
    /// </summary>
    public class cControlStyle : NotifyPropertyChange
    {
        /// <summary>
        /// Holds one entry per property that has been assigned on this instance. The default string
        /// comparer is ordinal and case-sensitive, so names that differ only in case are separate
        /// entries.
        /// </summary>
        private readonly Dictionary<string, object> oValues = new Dictionary<string, object>();

        /// <summary>
        /// The compiler supplies the calling property's name, so no property passes a key by hand;
        /// renaming a property changes both its key and the name that PropertyChanged reports.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            // A missing key yields default(T); a present value is unboxed or cast straight to T,
            // and the types match because only that property's own setter stores under its key.
            return oValues.TryGetValue(name, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Takes object, so value types such as bool, double, Thickness and Color are boxed when
        /// stored and unboxed again by Get.
        /// </summary>
        private void Set(object value, [CallerMemberName] string name = null)
        {
            // Indexer assignment adds or overwrites, so assigning twice keeps the last value.
            oValues[name] = value;
            // Raised on every assignment, even when the new value equals the old one, and on the
            // thread that called the setter.
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Like every brush property here, reads null until it is assigned, so a style bound to it
        /// before then gets no brush.
        /// </summary>
        public SolidColorBrush AccentBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush AccentImageColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ActionBgColorMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ActivationButton_TextMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ActiveTitleBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// ActiveTitleBkgColor_Nag is its own entry; assigning ActiveTitleBkgColor does not fill
        /// it.
        /// </summary>
        public SolidColorBrush ActiveTitleBkgColor_Nag { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Reads false until assigned, as every bool property here does.
        /// </summary>
        public bool bCustomTheme { get { return Get<bool>(); } set { Set(value); } }
        public bool bCustomTheme_HightContrast { get { return Get<bool>(); } set { Set(value); } }
        public bool bDarkTheme { get { return Get<bool>(); } set { Set(value); } }
        /// <summary>
        /// bIswindowActive is a bool, while bIswindowActiveBorderColor on the next line is a brush
        /// stored under its own key.
        /// </summary>
        public bool bIswindowActive { get { return Get<bool>(); } set { Set(value); } }
        public SolidColorBrush bIswindowActiveBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush BorderColorSettingTab_Bootom { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush BorderColorSettingTab_Selected { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public bool bSearchButton { get { return Get<bool>(); } set { Set(value); } }
        /// <summary>
        /// Thickness is a struct, so an unset value reads as zero on all four sides instead of
        /// null.
        /// </summary>
        public Thickness Button_BorderThickness { get { return Get<Thickness>(); } set { Set(value); } }
        /// <summary>
        /// Button_BorderThicknessBlue is a separate Thickness, also zero on every side until
        /// assigned.
        /// </summary>
        public Thickness Button_BorderThicknessBlue { get { return Get<Thickness>(); } set { Set(value); } }
        public SolidColorBrush ButtonBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonBorderColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonBorderColorHoverBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonBorderPressColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// ButtonForgrndColorBlue and ButtonForgroundColorBlue, two lines down, are separate keys;
        /// assigning one leaves the other unset.
        /// </summary>
        public SolidColorBrush ButtonForgrndColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonForgroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonForgroundColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonHoverBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonHoverBkgColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonHoverForgrndColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonHoverForgrndColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonNormalBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Each Blue variant in this group is stored apart from its plain counterpart, so both must
        /// be assigned.
        /// </summary>
        public SolidColorBrush ButtonNormalBkgColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonPressBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonPressBkgColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonPressForgrndColorBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ButtonSearchNormalBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CheckboxBkgCheckHoverColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CheckboxBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// CheckboxBkgColorI is its own entry, independent of CheckboxBkgColor above.
        /// </summary>
        public SolidColorBrush CheckboxBkgColorI { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CheckboxForegroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Differs from CheckboxForegroundColor only by case; the case-sensitive keys keep them
        /// apart, each with its own value and its own notice.
        /// </summary>
        public SolidColorBrush CheckBoxForegroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CheckboxTickColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// CheckboxTickColor_MouseOverFalse is stored apart from CheckboxTickColor; both start as
        /// null.
        /// </summary>
        public SolidColorBrush CheckboxTickColor_MouseOverFalse { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Close_ButtonBkg_MouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Close_ButtonTextMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CloseButton_WhiteColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CloseButtonBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ComboBoxBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ComboBoxBorderColorMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ComboBoxItemBackColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ComboBoxItemHoverColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ComboBoxItemSelectedColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// The Combo and ComboBox prefixed brushes are unrelated keys, each assigned on its own.
        /// </summary>
        public SolidColorBrush ComboHoverBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ComboNormalBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CrossTickBKg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush CrossTickForground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// DesableForgBorderCol and its Blue variant on the next line are assigned separately.
        /// </summary>
        public SolidColorBrush DesableForgBorderCol { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush DesableForgBorderColBlue { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush DriverResultIconColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush DriverResultTextColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Unset double properties, such as this one and GlowTabMouseHoverRadius, read 0.0.
        /// </summary>
        public double GlowTabMouseHoverOpacity { get { return Get<double>(); } set { Set(value); } }
        public double GlowTabMouseHoverRadius { get { return Get<double>(); } set { Set(value); } }
        public SolidColorBrush GridBackColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// GridBackColorII is a separate key from GridBackColor.
        /// </summary>
        public SolidColorBrush GridBackColorII { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderArroForground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// HeaderBack_ButtonBkg and HeaderButtonBkg below are different keys with independent
        /// values.
        /// </summary>
        public SolidColorBrush HeaderBack_ButtonBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderBack_ButtonHoverBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderBack_ButtonTextMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderBack_ButtonTextNormal { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderButtonBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderButtonHoverBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderButtonTextHover { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderButtonTextNormal { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderTitleArroBgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HeaderTitleForground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// HeaderTitleForground_Nag stays null unless it is assigned itself, even when
        /// HeaderTitleForground is set.
        /// </summary>
        public SolidColorBrush HeaderTitleForground_Nag { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HyperlinkForGroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HyperlinkMouseOverColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush HyperlinkPressColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// The only image property; reads null until an image is assigned.
        /// </summary>
        public BitmapSource ImageColour { get { return Get<BitmapSource>(); } set { Set(value); } }
        /// <summary>
        /// The IsChecked and IsCheckMouseOver prefixes are only part of these names; the class
        /// tracks no checked or hover state, it just stores the brushes.
        /// </summary>
        public SolidColorBrush IsChecked_ToggleButtonThumbCenterColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush IsCheckMouseOver_RadioBtnBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush IsCheckMouseOver_RadioBtnInnerCircleColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush IsCheckMouseOver_RadioBtnSelBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush IsCheckMouseOverFalse_RadioBtnSelBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush IssuesCountForGround { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Stored and announced under exactly this spelling, which is the name a binding must use.
        /// </summary>
        public bool IsTheamShowDarkLight { get { return Get<bool>(); } set { Set(value); } }
        public SolidColorBrush IsUnChecked_ToggleButtonBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush labelTabPartican { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Holds a Color struct, not a brush, so unset it reads default(Color) instead of null.
        /// </summary>
        public Color LightDarkColor { get { return Get<Color>(); } set { Set(value); } }
        public SolidColorBrush LightDarkModeBKg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Another Color, kept apart from the brush LightDarkModeBKg above.
        /// </summary>
        public Color LightDarkModeColor { get { return Get<Color>(); } set { Set(value); } }
        public SolidColorBrush ListViewAlterNetRowBg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ListViewHeadeBg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ListViewSelectionRowBg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush MainBorderBrushColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// MainBorderBrushColor and its _Commoun and _Nag variants are three keys, each null until
        /// assigned.
        /// </summary>
        public SolidColorBrush MainBorderBrushColor_Commoun { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush MainBorderBrushColor_Nag { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush MainGridTransparentColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Min_ButtonHoverBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Min_ButtonTextMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Min_ButtonTextMouseOverFalse { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// The one string property; it reads null until assigned, so callers must handle a missing
        /// value.
        /// </summary>
        public string MoneyBackLogo { get { return Get<string>(); } set { Set(value); } }
        public SolidColorBrush OverView_ChartGridBg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverView_textFontColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewButton { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewButton_BorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewButton_Press { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewHover_textFontColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewHoverDesc_textFontColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewHoverIcon_textFontColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush OverViewHoverMan_textFontColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Keyed and announced by this exact spelling.
        /// </summary>
        public SolidColorBrush PrograssBarForGround { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RadioBtnBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RadioBtnInnerCircleColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RadioBtnNormalBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RadioBtnSelBorderColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RadioBtnTextColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RightTickBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush RightTickForground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Scan_Backup_Restore_ForGroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Another double; reads 0.0 until assigned.
        /// </summary>
        public double SearchText_grd_BG_Opacity { get { return Get<double>(); } set { Set(value); } }
        public SolidColorBrush SearchTextBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SearchTextCurshorColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SearchTextFocusBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SearchTextFocusBkgColor_IsMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SettingDriverProBg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// The SliderButton brushes and SliderRightBgColor are separate entries with no shared
        /// default.
        /// </summary>
        public SolidColorBrush SliderButton_ForgroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SliderButton_HoverBgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SliderButton_HoverForgroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SliderRightBgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush SystemDevice_TextMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabButtonMouseOver { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabcontrolBackground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabItem_HoverFocusRect { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabItemHoverBackground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabItemHoverBorder { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabItemNormalHoverForeground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TabItemSelectedBackground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// textBackGroundColor and textBackGroundColorGen below are independent entries, and the
        /// lower-case first letter is part of each key.
        /// </summary>
        public SolidColorBrush textBackGroundColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textBackGroundColorGen { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textBorderHoverGen { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textBorderKeyFocusGen { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textBorderNormalGen { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// textFontColor, textFontColorGen and textFontColorI are three distinct keys; assigning
        /// one raises a notice only under its own name.
        /// </summary>
        public SolidColorBrush textFontColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textFontColor_Activation { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textFontColorGen { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textFontColorI { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textFontColorSettingTab_Selected { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush textFontReadOnlyColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// Each ToggleButton brush is assigned on its own; none falls back to another when unset.
        /// </summary>
        public SolidColorBrush ToggleButtonBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ToggleButtonSelectedBkgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ToggleButtonTextColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush ToggleButtonThumbColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush TreeViewSelectedBg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush Vertical_ScrollBarThumbBkg { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush WarningTick_BorBgColor { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        public SolidColorBrush WarningTickForground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
        /// <summary>
        /// The last property; a new one follows the same one-line pattern, and it has no dictionary
        /// entry until its setter runs.
        /// </summary>
        public SolidColorBrush WaterMarkForground { get { return Get<SolidColorBrush>(); } set { Set(value); } }
    }
}
