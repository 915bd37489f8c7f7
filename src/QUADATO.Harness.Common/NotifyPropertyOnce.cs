using System;
using System.ComponentModel;

namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Base of objects that report their property changes. Every change raises
    /// <see cref="PropertyChanged"/>; the first change after <see cref="IsModified"/> was
    /// cleared also raises <see cref="AfterModified"/>, once.
    /// </summary>
    public class NotifyPropertyOnce : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the first property change, cleared by the owner.
        /// </summary>
        [NonSerialized] protected bool _isModified;

        /// <summary>
        /// Raised on every property change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the object becomes modified.
        /// </summary>
        public event EventHandler AfterModified;

        /// <summary>
        /// A property changed since the changes were last cleared.
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
        }

        /// <summary>
        /// Reports a change of the named property.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>, marks the object modified and, when it was not
        /// modified yet, calls <see cref="OnAfterModified"/>.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!_isModified)
            {
                _isModified = true;
                OnAfterModified();
            }
        }

        /// <summary>
        /// Raises <see cref="AfterModified"/>.
        /// </summary>
        protected virtual void OnAfterModified()
        {
            AfterModified?.Invoke(this, EventArgs.Empty);
        }
    }
}
