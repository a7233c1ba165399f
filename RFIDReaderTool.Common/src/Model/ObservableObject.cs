/*
 * Base class for objects that report property changes: SetProperty writes a backing field and
 * raises PropertyChanged only when the value actually changes. The RaisePropertyChanged overloads
 * let derived code raise the event directly, either with prepared arguments or for a named
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// Generic Observable Object abstract class
    /// To be used by viewmodels or model objects
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region protected methods
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName]string propertyName = null)
        {
            // Default equality decides whether the value changed: setting 5 over 5 returns false
            // and raises nothing.
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }
        #endregion
        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
        #region public methods
        /// <summary>
        /// When called with no argument from a property setter, CallerMemberName supplies that
        /// property's name.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion
    }
}
