/*
 * Base for view models: OnPropertyChanged raises PropertyChanged with the given property name so
 * bound views can update.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ComedyStory.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
