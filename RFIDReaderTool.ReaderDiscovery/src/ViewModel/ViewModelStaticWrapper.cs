/*
 * Holds one process-wide discovery view model, created lazily under a lock so concurrent callers
 * initialize it at most once.
 */
using System.Windows.Threading;

namespace RFIDReaderTool.ReaderDiscovery.ViewModel
{
    public static class ViewModelStaticWrapper
    {

        public static ReaderDiscoveryViewModel readerDisocveryViewModel;

        private static readonly object _lock = new object();

        public static bool InitalizeViewModel(Dispatcher dispatcher)
        {
            lock (_lock) {
                // Returns true either way; a dispatcher passed in later calls is ignored.
                if (readerDisocveryViewModel is not null) return true;
                readerDisocveryViewModel = new ReaderDiscoveryViewModel();
                readerDisocveryViewModel.InitializeViewModel(dispatcher);
            }
            return true;
        }
    }
}
