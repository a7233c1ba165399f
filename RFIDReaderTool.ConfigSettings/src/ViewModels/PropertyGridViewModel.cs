/*
 * Keeps one static "current" instance. GetCurrentPropertyGridViewModel creates it on first use and
 * returns it afterwards, and GetNewPropertyGridViewModel replaces it with a fresh one.
 */
using System.ComponentModel;

namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    public class PropertyGridViewModel : BaseViewModel, INotifyPropertyChanged
    {
        static PropertyGridViewModel currentPropertyGridViewModel;
        public PropertyGridViewModel()
        {
        }

        public static PropertyGridViewModel GetCurrentPropertyGridViewModel()
        {
            if (currentPropertyGridViewModel == null)
            {
                currentPropertyGridViewModel = new PropertyGridViewModel();
                return currentPropertyGridViewModel;
            }
            return currentPropertyGridViewModel;
        }
        public static PropertyGridViewModel GetNewPropertyGridViewModel()
        {
            // Callers that still hold the previous instance keep using it. Only later Get calls
            // see the new one.
            currentPropertyGridViewModel = new PropertyGridViewModel();
            return currentPropertyGridViewModel;
        }
    }
}
