/*
 * Raises PropertyChanged for a named property; derived view models call OnPropertyChanged from
 * their setters so bindings refresh.
 */
using System.ComponentModel;

namespace evnevia.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, e);
        }
    }
}
