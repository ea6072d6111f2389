/*
 * Base for bindable models: SetProperty stores a value only when it differs under the type's
 * default equality, runs the optional onChanged callback, raises PropertyChanged, and returns true
 * so subclasses can then notify dependent properties.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Caldeno.Models
{
    public class BaseItem : INotifyPropertyChanged
    {
        public BaseItem()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Returns early when nothing is subscribed.
            if (PropertyChanged is null)
                return;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", System.Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
