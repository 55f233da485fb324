// Replaces the maker's Common library (Common.ViewModels.ViewModelBase): a plain
// INotifyPropertyChanged base that raises PropertyChanged for the name it is given.
using System.ComponentModel;

namespace Common.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
