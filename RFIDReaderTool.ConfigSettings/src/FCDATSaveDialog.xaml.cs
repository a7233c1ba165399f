/*
 * A dialog that saves a scanner configuration as a DAT file bundled with a user-chosen firmware
 * file. On load it shows the scanner's name and picture and starts in firmware-selection mode,
 * with Save disabled. Choosing a firmware file stores its path and enables Save. Save then asks
 * for a destination and runs ScannerConfigManager.GenerateFCDat on a worker task. While the task
 * runs, the UI thread pumps messages, and the result or error text appears in txtBox.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RFIDReaderTool.ConfigSettings.Models;
using System.Windows.Controls;
using System.IO;
using System.Threading.Tasks;

namespace RFIDReaderTool.ConfigSettings
{
    /// <summary>
    /// Interaction logic for FCDATSaveDialog.xaml
    /// </summary>
    public partial class FCDATSaveDialog : Window
    {
        /// <summary>
        /// Taken from the two-argument constructor; Loaded reads its PlugIn for the name and
        /// picture, and generation passes it on by ref.
        /// </summary>
        private Models.Scanner scannerObj;
        private ScannerParams scnParams = null;
        private string caption = "Stage Configuration";
        private string messageBoxContents = "";
        /// <summary>
        /// Empty until a firmware file is picked; it is both the firmware input and the base of the
        /// suggested output name.
        /// </summary>
        private string firmwareFile = "";
        /// <summary>
        /// True only while a generation task is running, so a Save click during message pumping
        /// returns at once.
        /// </summary>
        private bool isGenerating = false;

        /// <summary>
        /// Placeholders only; Loaded swaps in the template's own title bar parts.
        /// </summary>
        Border titleBar = new Border();
        Button titleBarCloseButton = new Button();

        public FCDATSaveDialog()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Only this constructor sets the scanner and parameters that Loaded and generation read.
        /// </summary>
        public FCDATSaveDialog(ref Models.Scanner scnObj, ScannerParams sParams)
        {

            scnParams = sParams;
            scannerObj = scnObj;
            InitializeComponent();
        }

        private void FCDATSaveDialog_OnLoaded(object sender, RoutedEventArgs e)
        {


            // Looked up by name in the window template; the null checks let a template without
            // these parts still load, just without drag or custom close.
            titleBar = this.GetTemplateChild("FlatTitleBar") as Border;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }

            titleBarCloseButton = this.GetTemplateChild("FlatWindowCloseButton") as Button;
            if (titleBarCloseButton != null)
            {
                titleBarCloseButton.Click += TitleBarCloseButton_Click;
            }

            Title = caption;
            txtBox.Text = messageBoxContents;
            txtBox.Background = System.Windows.Media.Brushes.Transparent;
            txtBox.VerticalAlignment = VerticalAlignment.Stretch;
            txtBox.TextWrapping = TextWrapping.Wrap;
            txtBox.Focusable = false;
            txtScannerInfo.Text = scannerObj.PlugIn.FullName;
            chkIncludeFirmware.Content = "Include firmware with saved Giga-DAT configuration.";
            // The picture path must be absolute, since the Uri is built with UriKind.Absolute.
            imgScanner.Source = new BitmapImage(new Uri(scannerObj.PlugIn.PictureFile, UriKind.Absolute));



            chkIncludeFirmware.Visibility = Visibility.Collapsed;
            firmwareSelectionGroup.Visibility = Visibility.Visible;
            txtBox.Visibility = Visibility.Visible;
            btnSave.Visibility = Visibility.Visible;
            btnNext.Visibility = Visibility.Collapsed;
            messageText.Visibility = Visibility.Collapsed;
            // Save stays off until a firmware file is chosen in BtnSelFirmware_OnClick.
            btnSave.IsEnabled = false;
        }

        void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        void TitleBarCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets the WinForms cursor in case a wait cursor from generation is still showing.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            Close();
        }
        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            Close();
        }

        void GenerateFCDAT(bool IsOfflineConfig)
        {
            try
            {
                // The suggested name comes from the firmware path with a prefix added;
                // Path.GetFileName strips the folder so the dialog only pre-fills a name.
                string fileName = ScannerConfigManager.AppendSuperCombinedDatPrefix(firmwareFile);
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "DAT files (*.DAT)|*.DAT",
                    FileName = Path.GetFileName(fileName)
                };
                txtBox.Text = "";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Firmware is always included here, whatever the checkbox state.
                    bool includeFirmware = true;

                    string fcDatfileName = saveFileDialog.FileName;

                    // Shows the wait text and cursor before the worker task starts.
                    this.Dispatcher.Invoke(() =>
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                        txtBox.Text = "Generating and saving DAT file, please wait...";

                    }, System.Windows.Threading.DispatcherPriority.Background);

                    isGenerating = true;
                    btnSave.IsEnabled = false;

                    // Generation runs off the UI thread and returns a status code, where 0 means
                    // success.
                    Task<int> t1 = Task.Run(() =>
                        {
                            return ScannerConfigManager.GenerateFCDat(ref scannerObj, scnParams, firmwareFile, includeFirmware, fcDatfileName, IsOfflineConfig);
                        });
                    // Polls the task in small steps and calls DoEvents on each pass so the window
                    // keeps repainting. The wait cursor is set again on each pass so it stays
                    // shown while messages are handled.
                    while (!t1.IsCompleted)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(0);
                        t1.Wait(1);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    }
                    int result = t1.Result;

                    if (result == 0)
                    {
                        txtBox.Text = "DAT file saved successfully.";
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }
                    else
                    {
                        // A nonzero result is turned into readable text by CoreScannerWrapper.
                        txtBox.Text = "Error Code :" + CoreScannerWrapper.GetStatusCodeDetails(result);
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, in the dialog or the task, shows one fixed status code instead of
                // the real cause.
                txtBox.Text = "DAT saving failed.\r\n" + "Error Code : " + CoreScannerWrapper.GetStatusCodeDetails(10015);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            finally
            {
                // Runs even when the user cancels the save dialog, so Save is re-enabled after
                // every attempt.
                isGenerating = false;
                btnSave.IsEnabled = true;
            }

        }

        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            // Browse enables Save again while DoEvents pumps, so the flag also stops re-entry.
            if (isGenerating)
                return;
            // Always passes true for the offline-config flag.
            GenerateFCDAT(true);
        }

        private void BtnSelFirmware_OnClick(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "123RFID firmware files (*.DAT)|*.DAT"
            };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                firmwareFile = dlg.FileName;
                txtFirware.Text = dlg.FileName;
                btnSave.IsEnabled = true;
            }
        }

        /// <summary>
        /// With the checkbox ticked, it switches to firmware selection with Save locked until a
        /// file is picked. Otherwise it shows the message text and enables Save at once.
        /// </summary>
        private void BtnNext_OnClick(object sender, RoutedEventArgs e)
        {
            if (chkIncludeFirmware.IsChecked == true)
            {
                chkIncludeFirmware.Visibility = Visibility.Collapsed;
                firmwareSelectionGroup.Visibility = Visibility.Visible;
                txtBox.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Visible;
                btnNext.Visibility = Visibility.Collapsed;
                messageText.Visibility = Visibility.Collapsed;
                btnSave.IsEnabled = false;
            }
            else
            {
                chkIncludeFirmware.Visibility = Visibility.Collapsed;
                txtBox.Visibility = Visibility.Visible;
                btnSave.Visibility = Visibility.Visible;
                btnNext.Visibility = Visibility.Collapsed;
                messageText.Visibility = Visibility.Visible;
                btnSave.IsEnabled = true;
            }
        }




    }
}
