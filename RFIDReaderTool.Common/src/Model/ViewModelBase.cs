using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace RFIDReaderTool.Common.Model
{
    /// <summary>
    /// <see cref="INotifyPropertyChanged"/> implementation.
    /// <example>
    /// public class ViewModel : ViewModelBase
    /// {
    ///     private string _name;
    /// 
    ///     public string Name
    ///     {
    ///         get { return _name; }
    ///         set { SetProperty(ref _name, value); }
    ///     }
    /// }
    /// </example>
    /// </summary>
    public abstract class ViewModelBase : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Event raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks if a property already matches a desired value. Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="field">Reference to a property with both getter and setter.</param>
        /// <param name="newValue">Desired value for the property.</param>
        /// <param name="propertyName">
        /// Name of the property used to notify listeners. This will default to the name
        /// of the property calling this method.
        /// </param>
        /// <returns>
        /// True if the value was changed, false if the existing value matched the
        /// desired value.
        /// </returns>
        protected bool SetProperty<T>(ref T field, T newValue,
            [CallerMemberName] string propertyName = null)
        {
            // Uses the default comparer: for a reference type without its own Equals, only a
            // different reference counts as a change, so mutating the same object and passing it
            // back raises no event.
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                // The field is set before the event is raised, so listeners that read the property
                // get the new value.
                field = newValue;
                // The handler is copied first so an unsubscribe between the null check and the
                // call cannot leave a null delegate.
                var handler = PropertyChanged;
                // A null or empty propertyName tells WPF bindings that every property on this
                // object changed.
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same as above, with the property named by an expression such as () => Name.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, Expression<Func<T>> property)
        {
            return SetProperty(ref field, newValue, ((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Notifies listeners that the property named by an expression such as () => Name changed.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="args">PropertyChangedEventArgs to use in the event.</param>
        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // Listeners run on the calling thread; this base class does not switch to the
            // Dispatcher of this DependencyObject.
            if (handler != null) handler(this, args);
        }


        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers
        /// that support CallerMemberName.</param>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
