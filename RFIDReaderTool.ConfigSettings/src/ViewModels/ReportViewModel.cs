/*
 * An empty view model built on BaseViewModel, with only a default constructor.
 */
namespace RFIDReaderTool.ConfigSettings.ViewModels
{

    public class ReportViewModel : BaseViewModel
    {
        public ReportViewModel()
        {
        }
    }
}
