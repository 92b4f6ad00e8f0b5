/*
 * Lets models raise PropertyChanged from their setters with one call, and only when the value
 * actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvnoTor.Routes.Mobile.Helpers
{
    /// <summary>
    /// Base for models whose property changes the bound views follow.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, so a setter can call
        /// SetProperty(ref _x, value) without naming itself.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // An equal value raises no event and returns false, which also stops binding loops
            // that write the same value back.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            // The field is stored before the event is raised, so handlers that read the property
            // see the new value.
            backingStore = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
