/*
 * TriggerViewModel has only an empty constructor, so it holds no state or behaviour.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using System.Windows;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Configuration.ViewModel
{
    public class TriggerViewModel
    {
        public TriggerViewModel()
        {
        }
    }
}
