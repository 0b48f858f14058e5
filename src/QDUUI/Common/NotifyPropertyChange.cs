/*
 * Base for objects that announce changes; subclasses call OnPropertyChanged with the property's
 * name after storing a value.
 */
using System.ComponentModel;

namespace QDUUI.Common
{
    public class NotifyPropertyChange : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
