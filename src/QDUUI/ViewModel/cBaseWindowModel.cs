using QDUUI.Common;

namespace QDUUI.ViewModel
{
    /// <summary>
    /// Base of the window models: their setters raise change notices through it.
    /// </summary>
    public class cBaseWindowModel : NotifyPropertyChange
    {
    }
}
