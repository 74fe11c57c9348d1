/*
 * Gives each view model a random Guid that serves as its identity for equality and hashing, and
 * lets derived classes raise PropertyChanged. Separately created instances with the same data are
 * never equal, since each gets its own Guid.
 */
using System;
using System.ComponentModel;

namespace EvraVio.CYROREX.UI.ViewModel
{
    /// <summary>
    /// Starting class for ViewModel
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Guid of ViewModel
        /// </summary>
        public readonly Guid ViewModelGuid = Guid.NewGuid();

        /// <inheritdoc/>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <inheritdoc/>
        public override int GetHashCode() => ViewModelGuid.ToString().GetHashCode();

        /// <inheritdoc/>
        public override bool Equals(object? obj) => ViewModelGuid.Equals((obj as BaseViewModel)?.ViewModelGuid);
        /// <summary>
        /// Derived classes call this after setting a property. If no handler is attached, nothing
        /// is raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged is not null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
