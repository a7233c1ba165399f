/*
 * Lets a reader notification travel through the standard PropertyChanged path: the property name
 * carries one of the event-name constants, and the original sender and event arguments travel
 * along untyped for listeners to cast back.
 */
using System;
using System.ComponentModel;

namespace RFIDReaderTool.Common.Model
{
    public class ObservablePropertyChangedEventArgs : PropertyChangedEventArgs
    {
        // Event names the readers raise through PropertyChanged.
        public const string ANTENNA_EVENT = "ANTENNA_EVENT";
        public const string GPO_EVENT = "GPO_EVENT";
        public const string STATUS_NOTIFY = "STATUS_NOTIFY";
        public const string READER_ENABLED = "READER_ENABLED";

        private object sender;
        private object eventArgs;

        public object Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        public object EventArgs
        {
            get { return eventArgs; }
            set { eventArgs = value; }
        }

        public ObservablePropertyChangedEventArgs(string propertyName, object sender, object eventArgs)
            : base(propertyName)
        {
            Sender = sender;
            EventArgs = eventArgs;
        }

        /// <summary>
        /// Copies the name and both references from an existing instance, so the sender and
        /// argument objects are shared, not cloned; a null args fails in the base call before the
        /// body runs.
        /// </summary>
        public ObservablePropertyChangedEventArgs(ObservablePropertyChangedEventArgs args)
            : base(args.PropertyName)
        {
            Sender = args.sender;
            EventArgs = args.eventArgs;
        }
    }
}
