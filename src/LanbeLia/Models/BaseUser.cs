/*
 * BaseItem provides change notification for bindable models, and BaseUser adds the identity and
 * token fields shared by each provider's user type. BaseUser uses plain auto-properties, so
 * setting them raises no PropertyChanged event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanbeLia.Models
{
    public class BaseUser : BaseItem
    {
        public string Id { get; set; }
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
        public string DisplayName { get; set; }
        public string ProviderId { get; set; }
    }

    public class BaseItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Reading the event into the null check and then invoking it skips the call when there are
        /// no subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and does nothing when the value is equal by
        /// EqualityComparer&lt;T&gt;.Default. Otherwise it stores the value, runs onChanged, and
        /// only then raises PropertyChanged, so listeners already see the new value. For example,
        /// setting "a" over "a" returns false, while setting "b" over "a" returns true.
        /// </summary>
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
