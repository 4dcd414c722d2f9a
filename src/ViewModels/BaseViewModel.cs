/*
 * Base for these view models, raising PropertyChanged; a call with no argument sends an empty
 * name, meaning all properties changed.
 */
using System.ComponentModel;

namespace SymeVex.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }        
    }
}
