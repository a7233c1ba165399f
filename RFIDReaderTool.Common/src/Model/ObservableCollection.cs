/*
 * Extends ObservableCollection so that Add and Remove skip duplicate or absent items and attach or
 * detach each INotifyPropertyChanged item's PropertyChanged, whose handler forwards the event to
 * IObserver subscribers. Serialization writes the items as one List under the key "items". The
 * deserialization constructor reads that list into a buffer, and the OnDeserialized callback
 * replays it through Add.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace RFIDReaderTool.Common.Model
{
    [Serializable]
    public class ObservableList<T> : ObservableCollection<T>, IObservable<PropertyChangedEventArgs>, ISerializable
    {
        List<IObserver<PropertyChangedEventArgs>> observers = new List<IObserver<PropertyChangedEventArgs>>();

        /// <summary>
        /// Holds the dispatcher for this collection.
        /// </summary>
        public Dispatcher CollectionDispatcher { get; }

        private readonly object listLock = new object();
        /// <summary>
        /// Buffer between serialization and the collection: GetObjectData points it at the inner
        /// list, and the deserialization constructor fills it before OnDeserialized copies it in.
        /// </summary>
        List<T> itemsCollection = new List<T>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public ObservableList()
        {
            // Dispatcher.FromThread returns null when the constructing thread has no dispatcher,
            // so this property can be null.
            CollectionDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
        }
        /// <summary>
        /// Constructor that creates the dispatcher from the current thead
        /// </summary>
        public ObservableList(SerializationInfo info, StreamingContext context)
        {
            CollectionDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            // A missing or wrongly typed "items" entry throws here, and the catch turns that into
            // an empty collection instead of a failed deserialization.
            try
            {
                itemsCollection = (List<T>)info.GetValue("items", typeof(List<T>));
            }
            catch
            {
                itemsCollection = new List<T>();
            }

        }

        /// <summary>
        /// Runs once the object graph is deserialized; going through Add rather than inserting
        /// directly drops duplicates and hooks each item's PropertyChanged.
        /// </summary>
        [OnDeserialized()]
        void Deserialized(StreamingContext context)
        {
            foreach (var s in itemsCollection)
                Add(s);
        }


        /// <summary>
        /// Adds an item to the observable collection.
        /// </summary>
        public void Add(T item)
        {
            // This Add hides rather than overrides the base method, so a call through an
            // ObservableCollection or ICollection reference skips this check and the handler hook.
            // Adding the same item twice leaves one entry and one subscription.
            if (!Contains(item))
            {
                if (item is System.ComponentModel.INotifyPropertyChanged)
                    (item as System.ComponentModel.INotifyPropertyChanged).PropertyChanged += BasePropertyChangedHandler;

                // Any exception from base.Add, including one thrown by a CollectionChanged
                // handler, is swallowed and the caller sees no error.
                try
                {
                    base.Add(item);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Add rangs of Items 
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            // Each item goes through Add, so duplicates are dropped and every accepted item raises
            // its own CollectionChanged.
            foreach (T i in items)
            {
                Add(i);
            }
        }

        /// <summary>
        /// Removes an item from the observable collection.
        /// </summary>
        public void Remove(T item)
        {
            // Removing an absent item does nothing; for a present one the handler is detached
            // first so the item stops feeding observers.
            if (Contains(item))
            {
                if (item is System.ComponentModel.INotifyPropertyChanged)
                    (item as System.ComponentModel.INotifyPropertyChanged).PropertyChanged -= BasePropertyChangedHandler;

                try
                {
                    base.Remove(item);
                }
                catch (Exception)
                {
                }
            }
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The cast holds because the parameterless base constructor backs Items with a
            // List<T>, which is written as the single "items" value.
            itemsCollection = (List<T>)Items;
            info.AddValue("items", itemsCollection, typeof(List<T>));
        }
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info is null)
                throw new ArgumentNullException("info");
            this.GetObjectData(info, context);
        }


        void BasePropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            int observercount = observers.Count;
            // Notifying from a snapshot keeps Subscribe or Dispose calls made inside OnNext from
            // changing the list being enumerated.
            IObserver<PropertyChangedEventArgs>[] observersarray = observers.ToArray();
            foreach (IObserver<PropertyChangedEventArgs> o in observersarray)
            {
                if (o != null)
                {
                    try
                    {
                        if (o != null)
                        {
                            // UIElement observers are notified asynchronously on their own
                            // dispatcher; others run synchronously on the raising thread, and
                            // their exceptions are swallowed so remaining observers still run.
                            if (o is UIElement)
                            {
                                (o as UIElement).Dispatcher.BeginInvoke(new Action(() => { o.OnNext(args); }));
                            }
                            else
                            {
                                o.OnNext(args);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IObservable{T}"/>
        /// </summary>
        public IDisposable Subscribe(IObserver<PropertyChangedEventArgs> observer)
        {
            // Subscribing the same observer twice keeps one entry, yet each call returns its own
            // Unsubscriber, and disposing any of them removes it.
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
            return new Unsubscriber(observers, observer);
        }


        /// <summary>
        /// Unsubscribe class
        /// </summary>
        private class Unsubscriber : IDisposable
        {
            private List<IObserver<PropertyChangedEventArgs>> observers;
            private IObserver<PropertyChangedEventArgs> observer;

            public Unsubscriber(List<IObserver<PropertyChangedEventArgs>> observers, IObserver<PropertyChangedEventArgs> observer)
            {
                this.observers = observers;
                this.observer = observer;
            }

            public void Dispose()
            {
                if (observers != null && observers.Contains(observer))
                    observers.Remove(observer);
            }
        }
    }
    /// <summary>
    ///Provide TakeLast in order to convert ObservableList in an other ObservableList     
    /// </summary>
    public static class ObservableListExtensions
    {
        /// <summary>
        /// Convert ObservableList in an other ObservableList      
        /// </summary>
        /// <param name="source"></param>
        /// <param name="N"></param>
        /// <returns></returns>
        public static ObservableList<T> TakeLast<T>(this ObservableList<T> source, int N)
        {
            // Example: Count 5 and N 2 give index 3 and a new list holding the items at 3 and 4;
            // Count 3 and N 5 give 0; a negative N gives an index past the end and an empty list.
            int FirsttTakeEleemntIndex = Math.Max(0, source.Count() - N);
            if (FirsttTakeEleemntIndex == 0)
                return source;
            var reverse = source.Skip(FirsttTakeEleemntIndex);
            ObservableList<T> returnList = new ObservableList<T>();
            foreach (T e in reverse)
                returnList.Add(e);
            return returnList;
        }
    }

}
