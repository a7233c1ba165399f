/*
 * Empty view model with only a parameterless constructor.
 */
namespace RFIDReaderTool.Configuration.ViewModel
{
    public class GPOViewModel
    {
        public GPOViewModel()
        {
        }
    }
}
