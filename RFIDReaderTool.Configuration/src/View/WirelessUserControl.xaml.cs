/*
 * Hosts the wireless settings page, bound to a WirelessConfigViewModel. On load it is enabled only
 * when the communication sub-tab is the selected one and the selected reader is either an FX
 * reader or absent. Copy and cut are blocked on the first passkey box. Clicking the selector brush
 * runs the view model's refresh command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Common;
using RFIDReaderTool.Configuration.ViewModel;
using System.Windows.Threading;
using RFIDReaderTool.Common.Interface;
using System.Windows.Input;
using Symbol.RFID.SDK.Domain.Reader;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for WirelessUserControl.xaml
    /// </summary>
    public partial class WirelessUserControl : UserControl
    {
        WirelessConfigViewModel ViewModel;
      
        public WirelessUserControl()
        {
            InitializeComponent();
            this.ViewModel = new WirelessConfigViewModel();
            this.DataContext = ViewModel;

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IReader item = Common.Globals.SelectedReader;

            //In order to disable copy and paste
            txtPasskey1.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, DoNotCopyCut));
            txtPasskey1.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, DoNotCopyCut));

            try
            {
                // A null reader falls through to the else branch, so the sub-tab check alone
                // decides whether the page is enabled.
                if ((item != null) && (item.ReaderType != READERTYPE.FX_READER))
                {
                    this.IsEnabled = false;
                }
                else
                {
                    if (Common.Globals.SelectedCommunicationSubTabItem == "CommunicationTabItem")
                    {
                        this.IsEnabled = true;
                    }
                    else
                    {
                        this.IsEnabled = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Marking the command handled stops the text box from performing the copy or cut, so
        /// passkey text is not put on the clipboard this way.
        /// </summary>
        private void DoNotCopyCut(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }


        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool result = ((UserControl)sender).IsVisible;
        }

        private void HelpWithTriggersButton_Click(object sender, RoutedEventArgs e)
        {

        }

        private void SelectorBrush1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
            // RefreshCommand is executed with a null parameter.
            if (this.ViewModel != null)
                this.ViewModel.RefreshCommand.Execute(null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
           
        }

       
    }
}
