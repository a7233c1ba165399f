/*
 * Holds the read-sessions screen state and toggles inventory on the connected readers. A click
 * records the stop time and clears GPO outputs on flagged fixed readers before a start. It then
 * either stops each running reader or starts each enabled one with the current tag-focus setting,
 * and Globals.IsInventoryRunning decides which way the toggle goes. Start errors from barcode
 * readers are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;

using rfid.api;
using System.Windows.Controls;



namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public class ReadSessionsViewModel : ViewModelBase
    {
        private  Boolean _tagFocusEnabled = false;

        public bool TagFocusEnabled
        {
            get
            {
                return _tagFocusEnabled;
            }
            set
            {
              _tagFocusEnabled=value;
            }
        }

        public ReadSessionsViewModel()
        {

        }

        /// <summary>
        /// Rebuilt from Globals.ConnectedReaders on each get, keeping readers that are connected
        /// and have data display enabled.
        /// </summary>
        public List<IReader> SelectedReadersFilter
        {
            get {
                return Globals.ConnectedReaders.Where(t =>
                {
                    return (t.IsDataDisplayed && t.IsConnected == true);
                }).ToList();
            }
        }

        public Boolean StartStopFlag = false;

        public void inventoryButton_Click(object sender, RoutedEventArgs e)
        {

            // Set on every click, whether the click starts or stops inventory.
            Globals.InventoryStopTime = DateTime.UtcNow;

            string errorMsg = "";

            //reader GPO auto reset
             var autoTrigger = false;
            // GPO outputs are cleared only when about to start, and only on non-barcode fixed
            // readers flagged for auto reset.
            foreach (var reader in Globals.ConnectedReaders)
            {
                    if (reader.ReaderType != READERTYPE.Barcode
                    && (!Globals.IsInventoryRunning)
                    && ((reader as FxReader)?.IsAutoGPOReset == true))
                    {
                        try
                        {
                            // Set before the reset loop, so even a reader whose reset fails
                            // triggers the wait below.
                            autoTrigger = true;
                            // Drives ports 1 through the count of GPO keys low. A failure on a
                            // reader is ignored and skips that reader's remaining ports.
                            for(int i = 1,iLen=reader.FxReaderGPO.Keys.Count; i <= iLen; i++)
                            {
                                reader.SetGPOValue((ushort)i, false);
                            }
 
                        }
                        catch { }

                    }
            }

            if(autoTrigger)
            {
                // A single wait covers all readers and happens only when at least one reset was
                // attempted.
                System.Threading.Thread.Sleep(500);//wait so that GPO completes state change
                autoTrigger = false;
            }

            foreach (var reader in Globals.ConnectedReaders)
            {
                if (reader.IsConnected && reader.IsEnabled == true)
                {
                    // While inventory is running, only readers that report running are stopped.
                    // When idle, every connected, enabled reader is started.
                    if (Globals.IsInventoryRunning && reader.IsInventoryRunning == true)
                    {
                        reader.InventoryStop();
                    }
                    else if (Globals.IsInventoryRunning == false)
                    {
                        // Copies the screen's tag-focus choice onto each reader before it starts.
                        if (TagFocusEnabled == true)
                        {
                            reader.TagFocusEnabled = true;
                        }
                        else
                        {
                            reader.TagFocusEnabled = false;
                        }
                        try
                        {
                            reader.InventoryStart(null);
                        }
                        catch (Exception ex)
                        {
                            // Only barcode reader errors are kept, and a later one overwrites an
                            // earlier one, so at most one message is shown. Start failures on
                            // other readers are dropped.
                            if (reader.ReaderType == READERTYPE.Barcode)
                            {
                                errorMsg = reader.FriendlyName + ": " + ex.Message;
                            }
                        }
                    }
                }
            }

            if (errorMsg != "")
            {
                // Shown through Dispatcher.Invoke, which runs the delegate synchronously and
                // blocks until the message box is closed.
                Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(errorMsg, "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                }));
            }

        }
    }
}
