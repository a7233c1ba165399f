/*
 * Saves, loads, exports, resets, reboots and reports on the reader held in Globals.SelectedReader,
 * and can copy its settings to every connected reader. Command handlers wired in
 * InitializeViewModel build a ReaderSettings snapshot through GetReaderSetting and write it with
 * BinaryFormatter, or read one back through ReaderSettingsBinder and push it onto one or all
 * readers through SetReaderSetting. Each outcome is published as a flag plus a status message, and
 * a five-second DispatcherTimer later blanks the message. The report side builds a paginated
 * FixedDocument for preview and printing and, in the same pass, a FlowDocument that
 * SavePrintParametersAction exports as RTF, so a report must have been rendered before it can be
 * saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using GPOTrigger = RFIDReaderTool.Common.Model.FxReader.GPOTrigger;
using RFIDReaderTool.Configuration.View;
using RFIDReaderTool.ConfigSettings;
using RFIDReaderTool.Controls;

namespace RFIDReaderTool.Configuration.ViewModel
{
    /// <summary>
    /// The constructor is private, so every caller goes through StaticInstance. All views therefore
    /// share the same status properties, timers, popup window and last rendered report documents.
    /// </summary>
    public class SaveConfigViewModel : ViewModelBase
    {
        #region Member Variables
        /// <summary>
        /// Holds the single instance created on the first read of StaticInstance. Nothing in this
        /// class clears it, so its state lives as long as the class does.
        /// </summary>
        private static SaveConfigViewModel _staticInstance = null;
        /// <summary>
        /// Blanks SaveConfigStatusMessage five seconds after a config save. Its Tick handler is not
        /// attached at construction: SaveToFile and SaveToRFIDConfigFile attach it each time they
        /// run, so each call adds one more subscription.
        /// </summary>
        DispatcherTimer configStatusMessageTimer;
        /// <summary>
        /// Blanks PrintStatusMessage after an RTF export. SavePrintParametersAction attaches its
        /// Tick handler just before starting it.
        /// </summary>
        DispatcherTimer savePrintParametersStatusMessageTimer;
        /// <summary>
        /// This timer and the next three each clear one status message. InitializeViewModel gives
        /// each a five-second interval and a handler that blanks the message, raises its name and
        /// stops the timer, so each Start produces a single tick.
        /// </summary>
        DispatcherTimer saveLLRPStatusMessageTimer;
        DispatcherTimer GetJsonFileMessageTimer;
        DispatcherTimer resetFactoryDefaultsMessageTimer;
        DispatcherTimer restartStatusMessageTimer;
        /// <summary>
        /// Confirmation window built by ShowConfirmationPopUp. It is kept in a field so that
        /// ContinueAction and CancelAction, which run from its buttons, can close it.
        /// </summary>
        CancelContinuePopUpWindow objPopWindow;
        /// <summary>
        /// Rebuilt on every render of the report. flowDoc is the document that
        /// SavePrintParametersAction turns into RTF, so it holds whatever was rendered the last
        /// time ReaderParametersReport was read.
        /// </summary>
        FixedDocument fixedDoc;
        FlowDocument flowDoc;
        /// <summary>
        /// Set through SetOwner. PrintPrintParametersAction casts it to PrintParametersReport to
        /// reach that window's document viewer.
        /// </summary>
        object _parent;
        private bool _isLandscape = false;
        #endregion

        #region public members
        /// <summary>
        /// Creates the instance on the first read and returns that same object on every later read.
        /// </summary>
        public static SaveConfigViewModel StaticInstance
        {
            get
            {
                if (_staticInstance == null)
                {
                    _staticInstance = new SaveConfigViewModel();
                }
                return _staticInstance;
            }
        }

        public string TempString { get; set; }
        /// <summary>
        /// These status strings and flags are plain auto-properties that raise no notification of
        /// their own. Every handler that changes one calls RaisePropertyChanged with its name, and
        /// a binding only updates after that call.
        /// </summary>
        public string LoadConfigStatusMessage { get; set; }
        public string SaveConfigStatusMessage { get; set; }
        public string GetJsonFileMessage { get; set; }
        /// <summary>
        /// File path read by LoadConfigAction. When it is null or empty, the load command does
        /// nothing.
        /// </summary>
        public string LoadConfigFileName { get; set; }
        /// <summary>
        /// When true, SetReaderSetting applies a loaded file to the selected reader only. When
        /// false, it applies the file to every reader in Globals.ConnectedReaders.
        /// </summary>
        public bool LoadToCurrentReaderOnly { get; set; }
        public bool IsLoadSuccess { get; set; }
        public bool IsSaveSuccess { get; set; }
        public bool IsSaveLLRPSuccess { get; set; }
        public bool IsResetFactoryDefaultsSuccess { get; set; }
        public bool IsRestartSuccess { get; set; }
        public string ApplyToAllReaderStatusMessage { get; set; }
        public bool IsApplyToAllSuccess { get; set; }
        public string ConfirmationTitile { get; set; }
        public string PrintStatusMessage { get; set; }
        public string ConfigFilePath { get; set; }
        public bool IsPrintSuccess { get; set; }
        public string SaveLLRPStatusMessage { get; set; }
        public string ResetFactoryDefaultsMessage { get; set; }
        public string RestartStatusMessage { get; set; }
        public bool IsIOTConfigExportSuccess { get; set; }
        public StringBuilder sb { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Every command is assigned once in InitializeViewModel. Each one wraps one of the private
        /// action methods in this class.
        /// </summary>
        public DelegateCommand LoadConfigCommand { get; set; }

        public DelegateCommand SaveConfigCommand { get; set; }

        public DelegateCommand SaveLLRPCommand { get; set; }

        public DelegateCommand GetJsonFileCommand { get; set; }
        public DelegateCommand ResetFactoryDefaultsCommand { get; set; }
        public DelegateCommand RebootCommand { get; set; }
        public DelegateCommand ApplyToAllReadersCommand { get; set; }

        public DelegateCommand PrintCommand { get; set; }
        public DelegateCommand ContinueCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand SavePrintParametersCommand { get; set; }
        public DelegateCommand PrintPrintParametersCommand { get; set; }

        #endregion


        #region Commands Methods
        /// <summary>
        /// export to json file action
        /// </summary>
        /// <param name="commandParameter"></param>
        private void GetJsonFileAction(object commandParameter)
        {
            // Shows the wait cursor while the first Login() runs. The loop body clears it before
            // the dialog appears, so the user gets a normal pointer while typing credentials.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                bool bLoginSuccessful = false;
                int loginAttempts = 0;

                LoginDialogInfo ld = new LoginDialogInfo();
                // Login() is called before the attempt count is compared, so it runs once more
                // after the last prompt. Trace: the first call fails and prompt 1 follows;
                // failures lead to prompts 2 and 3; then Login() is called a fourth time and, with
                // loginAttempts at 3, the loop ends.
                while ((bLoginSuccessful = Globals.SelectedReader.Login()) == false && loginAttempts < 3)
                {
                    Mouse.OverrideCursor = null;

                    // The last argument is false for the first prompt and true for every retry, so
                    // the dialog can show that earlier credentials were refused.
                    ld = LoginDialog.Show(null, "Login", "admin", false, loginAttempts > 0);

                    // Choosing not to log in ends the loop while bLoginSuccessful is still false.
                    if (ld.LoginSelected == false)
                        break;

                    // The typed credentials are stored on the reader, so the next Login() in the
                    // loop condition tries them.
                    Globals.SelectedReader.UserName = ld.UserName;
                    Globals.SelectedReader.Password = ld.Password;
                    loginAttempts++;
                }
                // After a failed login the method shows a message box and then throws. The catch
                // below then also sets the failure flag and message and starts the clear timer.
                if (bLoginSuccessful == false)
                {
                    MessageBoxEx.Show("Export IOT settings failed due to login failure", "Save Configurations", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    throw new Exception("Login failed!");
                }
                if (Globals.SelectedReader != null)
                {
                    IsIOTConfigExportSuccess = true;
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.AppStarting;
                    // Saves the reader's settings on the reader before its profile is pulled into
                    // the temp folder.
                    Globals.SelectedReader.SaveLLRP();
                    IsSaveLLRPSuccess = true;


                    // GetRandomFileName supplies a unique folder name under the temp path, so
                    // repeated exports do not collide. Both result branches below delete the
                    // folder and its contents.
                    string directoryPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                    //create a temp folder to store config profile
                    System.IO.Directory.CreateDirectory(directoryPath);
                    Globals.Log(directoryPath);
                    //Import IOT configuration from reader into temp folder
                    Globals.SelectedReader.BuiltinProfiles.ImportFromReader("Current Config.xml", directoryPath);
                    //Open config profile 
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    // ImportFromReader has written the file named Current Config.xml into the temp
                    // folder. The path is joined with a backslash, the Windows separator.
                    xDoc.Load(directoryPath + "\\Current Config.xml");
                    //Load Xml Nodes
                    System.Xml.XmlNodeList xOptMode = xDoc.GetElementsByTagName("OPERATING_MODE");
                    string sJson = "";
                    bool TemporaryReadersSearched = false;

                    if (xOptMode != null)
                    {
                        foreach (System.Xml.XmlNode x in xOptMode)
                        {
                            if (x.Name == "OPERATING_MODE")
                            {
                                sJson = x.Attributes["Config"].Value;

                                //Save sJson using file dialog
                                SaveFileDialog saveFileDialog = new SaveFileDialog();
                                saveFileDialog.Filter = "Json (*.json)|*.json";
                                // Cancelling the save dialog writes nothing, but the flag below is
                                // still set, so the success message is shown anyway.
                                if (saveFileDialog.ShowDialog() == true)
                                {
                                    //Write strings
                                    string filePath = saveFileDialog.FileName;

                                    System.IO.File.WriteAllText(filePath, sJson);

                                    //Open the exported file in Notepad
                                    try
                                    {
                                        // Opening the file in notepad.exe is best effort. Any
                                        // exception from starting the process is ignored, and the
                                        // export still counts as successful.
                                        System.Diagnostics.Process.Start("notepad.exe", filePath);
                                    }
                                    catch { }
                                }
                                // Despite its name, this flag only records that an OPERATING_MODE
                                // element was found in the profile.
                                TemporaryReadersSearched = true;
                                break;
                            }
                        }
                    }
                    // Both branches publish a message, start the five-second clear timer, delete
                    // the temp folder and restore the cursor. They differ only in the flag value
                    // and the text.
                    if (TemporaryReadersSearched)
                    {
                        GetJsonFileMessage = "Successfully exported IOT configurations.";
                        RaisePropertyChanged("GetJsonFileMessage");
                        GetJsonFileMessageTimer.Start();
                        System.IO.Directory.Delete(directoryPath, true);

                        IsIOTConfigExportSuccess = true;

                        RaisePropertyChanged("IsIOTConfigExportSuccess");
                        Mouse.OverrideCursor = null;

                    }
                    else
                    {
                        IsIOTConfigExportSuccess = false;
                        GetJsonFileMessage = "No IOT configurations found!";
                        RaisePropertyChanged("GetJsonFileMessage");
                        GetJsonFileMessageTimer.Start();

                        System.IO.Directory.Delete(directoryPath, true);

                        RaisePropertyChanged("IsIOTConfigExportSuccess");

                        Mouse.OverrideCursor = null;
                    }
                }


            }
            catch (Exception ex)
            {
                // Reached on a login failure, a reader error, an XML load error or a file write
                // error. The temp folder is not deleted on this path.
                IsIOTConfigExportSuccess = false;
                RaisePropertyChanged("IsIOTConfigExportSuccess");
                GetJsonFileMessage = "Failed to export IOT configurations.";
                RaisePropertyChanged("GetJsonFileMessage");
                GetJsonFileMessageTimer.Start();
                Mouse.OverrideCursor = null;
                Globals.Log("Export IOT config file setting failed:" + ex.Message);

            }

            // Restores the cursor on every path out of the try, including the thrown login
            // failure.
            Mouse.OverrideCursor = null;

        }

        /// <summary>
        /// save config action
        /// </summary>
        /// <param name="commandParameter"></param>
        private void SaveConfigAction(object commandParameter)
        {
            // Only FX readers get the login step, because some of their settings can be saved only
            // while logged in. Every other reader type goes straight to the file dialog.
            bool isPromptLogin = false;
            if (Globals.SelectedReader.ReaderType == READERTYPE.FX)
            {
                // If the reader is not logged in, the user is asked whether to log in. If IsLogin
                // says it is logged in, Login() is retried silently, and the user is asked only
                // when that retry fails.
                if (!Globals.SelectedReader.IsLogin)
                {
                    isPromptLogin = MessageBoxResultEx.Yes == MessageBoxEx.Show("To save few of the configurations, you’ll need to log into the admin system on the reader,If you do not login,Those settings will not be saved.\n\nDo you want to login?",
                Globals.SelectedReader.Name + " - Save Configurations", MessageBoxButtonEx.YesNo, MessageBoxImageEx.None);
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (Globals.SelectedReader.Login() == false)
                    {
                        Mouse.OverrideCursor = null;
                        isPromptLogin = MessageBoxResultEx.Yes == MessageBoxEx.Show("To save few of the configurations, you’ll need to log into the admin system on the reader,If you do not login,Those settings will not be saved.\n\nDo you want to login??",
                Globals.SelectedReader.Name + " - Save Configurations", MessageBoxButtonEx.YesNo, MessageBoxImageEx.None);
                    }
                }

                if (isPromptLogin)
                {
                    bool bLoginSuccessful = false;
                    int loginAttempts = 0;

                    LoginDialogInfo ld = new LoginDialogInfo();
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Same prompt loop as the export, capped at two prompts, so Login() runs at
                    // most three times. A failure here does not stop the save: the user is told
                    // the save goes on without those settings.
                    while ((bLoginSuccessful = Globals.SelectedReader.Login()) == false && loginAttempts < 2)
                    {
                        Mouse.OverrideCursor = null;
                        ld = LoginDialog.Show(null, "Login", "admin", false, loginAttempts > 0);

                        if (ld.LoginSelected == false)
                            break;

                        Globals.SelectedReader.UserName = ld.UserName;
                        Globals.SelectedReader.Password = ld.Password;
                        loginAttempts++;
                    }
                    Mouse.OverrideCursor = null;
                    if (bLoginSuccessful == false)
                    {
                        MessageBoxEx.Show("Login failed, Saving will continue without RM configurations!", "Save Configurations", MessageBoxButtonEx.OK, MessageBoxImageEx.None);
                    }
                }
            }

            try
            {
                //create Save File dialog
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                //Set file types
                saveFileDialog.Filter = Globals.SelectedReader.ReaderType == READERTYPE.HH ? "RFID Config file (*.rfdcfg)|*.rfdcfg" : Globals.SelectedReader.ReaderType == READERTYPE.FX ? "Config file (*.cfg)|*.cfg" : "Config file (*.cfg)|*.cfg";
                // ConfigDir was copied from Globals.ConfigurationFilesPath when this instance was
                // constructed.
                saveFileDialog.InitialDirectory = ConfigDir;

                //Set default file name
                if (Globals.SelectedReader.Model.ToString().Contains("7500"))
                {
                    saveFileDialog.FileName = "Config File_FX7500_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }
                else if (Globals.SelectedReader.Model.ToString().Contains("9600"))
                {
                    saveFileDialog.FileName = "Config File_FX9600_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }
                else if (Globals.SelectedReader.Model.ToString().Contains("9500"))
                {
                    saveFileDialog.FileName = "Config File_FX9500_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }
                else if (Globals.SelectedReader.Model.ToString().Contains("RE") || Globals.SelectedReader.isAARDevice)
                {
                    saveFileDialog.FileName = "Config File_RE40_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }
                else if (Globals.SelectedReader.ReaderType == READERTYPE.HH)
                {
                    saveFileDialog.FileName = "Config File_HHReader_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }


                if (saveFileDialog.ShowDialog() == true)
                {
                    string filePath = string.Empty;
                    // The extension test ignores case. A name ending in .CFG is kept as it is,
                    // while a name like Site1.txt becomes Site1.txt.cfg (or Site1.txt.rfdcfg for
                    // HH readers).
                    if (System.IO.Path.GetExtension(saveFileDialog.FileName).ToLower() == ".cfg" || System.IO.Path.GetExtension(saveFileDialog.FileName).ToLower() == ".rfdcfg")
                    {
                        filePath = saveFileDialog.FileName;
                    }
                    else
                    {
                        filePath = Globals.SelectedReader.ReaderType == READERTYPE.HH ? saveFileDialog.FileName + ".rfdcfg" : saveFileDialog.FileName + ".cfg";
                    }
                    if (Globals.SelectedReader == null)
                    {
                        MessageBoxDialog messageBox = new MessageBoxDialog("Failed to save configuration file, no selected reader found.", "Error", MessageBoxButtonEx.OK,
                        MessageBoxImageEx.Error);

                        // The error box is centred on the main window. If setting Owner throws, it
                        // is centred on the screen instead.
                        try
                        {
                            messageBox.Owner = Application.Current.MainWindow;
                            messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        }
                        catch
                        {
                            messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        }

                        messageBox.ShowDialog();
                        return;
                    }

                    Mouse.OverrideCursor = Cursors.Wait;

                    // HH readers are written through ConfigSettingsAdapter and need a non-null
                    // Config, otherwise an error box is shown. Every other type is serialized by
                    // SaveToFile to the normalized filePath.
                    if (Globals.SelectedReader.ReaderType == READERTYPE.HH)
                    {
                        if (Globals.SelectedReader.Config != null)
                        {
                            SaveToRFIDConfigFile(saveFileDialog.FileName);
                        }
                        else
                        {
                            MessageBoxDialog messageBox = new MessageBoxDialog("Error saving configuration.", "Error", MessageBoxButtonEx.OK,
                         MessageBoxImageEx.Error);

                            try
                            {
                                messageBox.Owner = Application.Current.MainWindow;
                                messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            }
                            catch
                            {
                                messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }

                            messageBox.ShowDialog();
                        }
                    }
                    else
                    {
                        SaveToFile(filePath);
                    }

                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or from saving are swallowed here. Only the cursor is
                // restored, and no status message changes.
                Mouse.OverrideCursor = null;
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Load config action
        /// </summary>
        /// <param name="commandParameter"></param>
        private void LoadConfigAction(object commandParameter)
        {
            // Loads only when a file name is set. LoadFromFile itself returns quietly when the
            // file does not exist.
            if (!string.IsNullOrEmpty(LoadConfigFileName))
            {
                LoadFromFile(LoadConfigFileName);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Stores the window that printing goes through. Until it is set to a
        /// PrintParametersReport, PrintPrintParametersAction has no effect.
        /// </summary>
        public void SetOwner(object owner)
        {
            _parent = owner;
        }

        /// <summary>
        /// Restores the print defaults: Letter paper, portrait, 0.75-inch side margins and 1-inch
        /// top and bottom margins. Each value is assigned only when it differs, because every
        /// setter raises ReaderParametersReport, and each read of that property renders the whole
        /// report again.
        /// </summary>
        public void RefreshViewModel()
        {

            if (PaperSize != "Letter")
                PaperSize = "Letter";
            if (IsLandscape)
                IsLandscape = false;
            if (Left != Convert.ToDouble(0.75))
                Left = Convert.ToDouble(0.75);
            if (Right !=  Convert.ToDouble(0.75))
                Right = Convert.ToDouble(0.75);
            if (Top != Convert.ToDouble(1))
                Top =  Convert.ToDouble(1);
            if (Bottom != Convert.ToDouble(1))
                Bottom =  Convert.ToDouble(1);
        }
        /// <summary>
        /// False only while the selected reader reports an update in progress. With no reader
        /// selected, the grid stays enabled. The value is computed on each read, so the view sees a
        /// change only after someone raises this property's name.
        /// </summary>
        public bool isGridEnabled
        {
            get
            {
                if (Globals.SelectedReader != null)
                    if (Globals.SelectedReader.UpdateInProgress == true)
                        return false;

                return true;
            }
        }
        /// <summary>
        /// Computed from Globals.IsInventoryRunning on each read. No code in this class raises a
        /// change for it.
        /// </summary>
        public bool isInventoryNotRunning
        {
            get
            {
                return !Globals.IsInventoryRunning;
            }
        }
        /// <summary>
        /// Same pattern as the other message timers: the as-cast guard returns when the sender is
        /// not a DispatcherTimer, then the handler blanks the message, notifies and stops the
        /// timer.
        /// </summary>
        private void SaveLLRPStatusMessage_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt == null)
                return;

            SaveLLRPStatusMessage = string.Empty;
            RaisePropertyChanged("SaveLLRPStatusMessage");
            dt.Stop();
        }
        private void GetJsonFileMessageTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt == null)
                return;

            GetJsonFileMessage = string.Empty;

            RaisePropertyChanged("GetJsonFileMessage");
            dt.Stop();
        }

        private void ResetFactoryDefaultsStatusMessage_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt == null)
                return;

            ResetFactoryDefaultsMessage = string.Empty;
            RaisePropertyChanged("ResetFactoryDefaultsMessage");
            dt.Stop();
        }
        private void RestartStatusMessage_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt == null)
                return;

            RestartStatusMessage = string.Empty;
            RaisePropertyChanged("RestartStatusMessage");
            dt.Stop();
        }
        /// <summary>
        /// Saves the configuration on the reader itself. The bool returned by SaveLLRP picks the
        /// message, and the timer clears it five seconds later. With no reader selected, nothing
        /// happens.
        /// </summary>
        private void SaveLLRPAction(object commandParameter)
        {

            if (Globals.SelectedReader != null)
            {
                Mouse.OverrideCursor = Cursors.AppStarting;
                Globals.Log("Save settings to reader: " + Globals.SelectedReader.Name);
                IsSaveLLRPSuccess = Globals.SelectedReader.SaveLLRP();
                SaveLLRPStatusMessage = IsSaveLLRPSuccess ? "Successfully saved configuration to reader." : "Failed to save configuration to reader.";
                RaisePropertyChanged("SaveLLRPStatusMessage");
                saveLLRPStatusMessageTimer.Start();
                Mouse.OverrideCursor = null;
            }
        }

        private void ResetFactoryDefaultsAction(object commandParameter)
        {
            if (Globals.SelectedReader != null)
            {
                if (MessageBoxResultEx.Yes == MessageBoxEx.Show("Warning: This operation will reset all configuration settings. Do you wish to proceed?",
                    Globals.SelectedReader.Name + " - Confirm Reset", MessageBoxButtonEx.YesNo, MessageBoxImageEx.None))
                {
                    Mouse.OverrideCursor = Cursors.AppStarting;
                    // The flag is raised true before the reset runs and is not changed afterwards.
                    // Whether the reset worked is shown only by the message text chosen below.
                    IsResetFactoryDefaultsSuccess = true;
                    RaisePropertyChanged("IsResetFactoryDefaultsSuccess");
                    Globals.Log("Reset reader to factory defaults: " + Globals.SelectedReader.Name);

                    try
                    {
                        // Any exception from ResetFactoryDefaults is caught and turned into the
                        // failure text. The exception itself is not logged.
                        Globals.SelectedReader.ResetFactoryDefaults();
                        ResetFactoryDefaultsMessage = "Successfully applied factory defaults.";
                    }
                    catch
                    {
                        ResetFactoryDefaultsMessage = "Failed to reset!.";
                    }

                    // Pauses the calling thread for two seconds before the message is raised. When
                    // run from a WPF command, that is the UI thread, so the window stops
                    // responding for that time.
                    Thread.Sleep(2000);
                    RaisePropertyChanged("ResetFactoryDefaultsMessage");
                    resetFactoryDefaultsMessageTimer.Start();
                    Mouse.OverrideCursor = null;
                }
                else
                {
                    return;
                }
            }
        }
        private void RebootAction(object obj)
        {
            if (Globals.SelectedReader != null)
            {
                if (MessageBoxResultEx.Yes == MessageBoxEx.Show("Warning: This operation will reboot the reader. Do you wish to proceed?",
                    Globals.SelectedReader.Name + " - Confirm Reboot", MessageBoxButtonEx.YesNo, MessageBoxImageEx.None))
                {
                    bool bLoginSuccessful = false;
                    int loginAttempts = 0;

                    LoginDialogInfo ld = new LoginDialogInfo();
                    // Same prompt loop as the export, with up to three prompts, but the cursor is
                    // left unchanged around the dialog.
                    while ((bLoginSuccessful = Globals.SelectedReader.Login()) == false && loginAttempts < 3)
                    {
                        ld = LoginDialog.Show(null, "Login", "admin", false, loginAttempts > 0);

                        if (ld.LoginSelected == false)
                            break;

                        Globals.SelectedReader.UserName = ld.UserName;
                        Globals.SelectedReader.Password = ld.Password;
                        loginAttempts++;
                    }
                    if (bLoginSuccessful == true)
                    {
                        Mouse.OverrideCursor = Cursors.AppStarting;
                        Globals.Log("Restart reader: " + Globals.SelectedReader.Name);
                        // The restarting text is raised before Restart() so it is visible while
                        // the call blocks. On success it is set again to the same text.
                        RestartStatusMessage = "Reader is restarting.";
                        RaisePropertyChanged("RestartStatusMessage");
                        IsRestartSuccess = Globals.SelectedReader.Restart();

                        if (IsRestartSuccess == true)
                            RestartStatusMessage = "Reader is restarting.";
                        else
                        {
                            // On failure, LastErrorMessage is searched for the phrase Changes not
                            // committed, which produces a longer explanation. Any other error, or
                            // an empty message, gets the generic failure text.
                            string errMsg = Globals.SelectedReader.LastErrorMessage;
                            if (!string.IsNullOrEmpty(errMsg) && errMsg.Contains("Changes not committed"))
                                RestartStatusMessage = "Failed to restart reader." + "Changes not committed." + "Operation not performed";
                            else
                                RestartStatusMessage = "Failed to restart reader.";
                        }

                        RaisePropertyChanged("RestartStatusMessage");
                        restartStatusMessageTimer.Start();
                        Mouse.OverrideCursor = null;
                    }
                    else
                    {
                        // Reached when the user declines the prompt or all three prompts fail. No
                        // restart is attempted, and the cursor is not changed.
                        RestartStatusMessage = "Authentication is required to restart the reader.";
                        RaisePropertyChanged("RestartStatusMessage");
                        restartStatusMessageTimer.Start();
                    }

                }
                else
                {
                    return;
                }

            }
        }
        private void RebootReader()
        {

        }
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so StaticInstance is the only way to obtain this view model.
        /// </summary>
        private SaveConfigViewModel()
        {
            InitializeViewModel();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Wires every command to its action method and builds the message timers. The ConfigDir
        /// and ReportDir field initializers have already run by the time this executes.
        /// </summary>
        private void InitializeViewModel()
        {
            LoadConfigCommand = new DelegateCommand(LoadConfigAction);
            SaveConfigCommand = new DelegateCommand(SaveConfigAction);
            SaveLLRPCommand = new DelegateCommand(SaveLLRPAction);
            GetJsonFileCommand = new DelegateCommand(GetJsonFileAction);
            ResetFactoryDefaultsCommand = new DelegateCommand(ResetFactoryDefaultsAction);
            RebootCommand = new DelegateCommand(RebootAction);
            ApplyToAllReadersCommand = new DelegateCommand(ShowConfirmationPopUp);
            ContinueCommand = new DelegateCommand(ContinueAction);
            CancelCommand = new DelegateCommand(CancelAction);
            PrintCommand = new DelegateCommand(PrintAction);
            SavePrintParametersCommand = new DelegateCommand(SavePrintParametersAction);
            PrintPrintParametersCommand = new DelegateCommand(PrintPrintParametersAction);

            TempString = "Temp Text";

            CreatePrintReportFilePath();

            // This timer and savePrintParametersStatusMessageTimer get only an interval here.
            // Their Tick handlers are attached later by the methods that start them.
            configStatusMessageTimer = new DispatcherTimer();
            // TimeSpan(days, hours, minutes, seconds, milliseconds), so five seconds. All six
            // timers use this interval.
            configStatusMessageTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);

            saveLLRPStatusMessageTimer = new DispatcherTimer();
            saveLLRPStatusMessageTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            saveLLRPStatusMessageTimer.Tick += new EventHandler(SaveLLRPStatusMessage_Tick);

            //GetJsonFileMessageTimer initilization
            GetJsonFileMessageTimer = new DispatcherTimer();
            GetJsonFileMessageTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            GetJsonFileMessageTimer.Tick += new EventHandler(GetJsonFileMessageTimer_Tick);

            resetFactoryDefaultsMessageTimer = new DispatcherTimer();
            resetFactoryDefaultsMessageTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            resetFactoryDefaultsMessageTimer.Tick += new EventHandler(ResetFactoryDefaultsStatusMessage_Tick);

            restartStatusMessageTimer = new DispatcherTimer();
            restartStatusMessageTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            restartStatusMessageTimer.Tick += new EventHandler(RestartStatusMessage_Tick);

            savePrintParametersStatusMessageTimer = new DispatcherTimer();
            savePrintParametersStatusMessageTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
            
        }
        /// <summary>
        /// Builds and shows the modal confirmation dialog for applying the configuration to all
        /// readers. It fills the dialog's named controls and sizes the window to fit the reader
        /// list.
        /// </summary>
        private void ShowConfirmationPopUp(object commandParameter)
        {
            ConfirmationTitile = "This configuration will replace all options on all connected reader listed below. This cannot be undone.";

            int height = 200;
            int row3Height = 30;

            // The window is given this view model. Its text blocks, panel, grid and buttons are
            // then found by Name in its logical tree. List.Find returns null when no child has the
            // searched name, and the next member access then throws.
            objPopWindow = new CancelContinuePopUpWindow(this);
            objPopWindow.Title = "Apply Configuration To All Readers";
            objPopWindow.FontSize = 12;

            List<TextBlock> textBlocks = new List<TextBlock>();
            GetLogicalChildCollection(objPopWindow, textBlocks);

            TextBlock titleTxtBlockLine1 = textBlocks.Find(x => x.Name == "textBlockConfirmationTitileLine1");
            titleTxtBlockLine1.FontFamily = new System.Windows.Media.FontFamily("Arial");
            titleTxtBlockLine1.FontSize = 12;
            titleTxtBlockLine1.FontWeight = FontWeights.Normal;
            titleTxtBlockLine1.Text = "This configuration will replace all options on all connected";

            TextBlock titleTxtBlockLine2 = textBlocks.Find(x => x.Name == "textBlockConfirmationTitileLine2");
            titleTxtBlockLine2.FontFamily = new System.Windows.Media.FontFamily("Arial");
            titleTxtBlockLine2.FontSize = 12;
            titleTxtBlockLine2.FontWeight = FontWeights.Normal;
            titleTxtBlockLine2.Text = "readers listed below. This cannot be undone.";

            TextBlock questionTextBlk = textBlocks.Find(x => x.Name == "questionTextBlock");
            questionTextBlk.FontFamily = new System.Windows.Media.FontFamily("Arial");
            questionTextBlk.FontSize = 12;
            questionTextBlk.FontWeight = FontWeights.Normal;
            questionTextBlk.Text = "Would you like to proceed?";

            List<StackPanel> stackPanels = new List<StackPanel>();
            GetLogicalChildCollection(objPopWindow, stackPanels);

            StackPanel contentStackPanel = stackPanels.Find(x => x.Name == "contentStackPanel");

            // Each connected reader adds two lines to the panel: its friendly name and an empty
            // TextBlock used as a spacer.
            foreach (IReader reader in Globals.ConnectedReaders)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Text = reader.FriendlyName;
                textBlock.FontFamily = new System.Windows.Media.FontFamily("Arial");
                textBlock.FontSize = 12;
                textBlock.FontWeight = FontWeights.Normal;
                contentStackPanel.Children.Add(textBlock);

                TextBlock txtblk = new TextBlock();
                contentStackPanel.Children.Add(txtblk);

                // The window grows 30 units and the list row 20 units per reader. With three
                // readers the window is 200 + 90 = 290 high and the row is 30 + 60 = 90.
                height += 30;
                row3Height += 20;
            }

            List<Grid> grids = new List<Grid>();
            GetLogicalChildCollection(objPopWindow, grids);

            Grid mainGrid = grids.Find(x => x.Name == "mainGrid");
            // Row index 2 of mainGrid holds the reader list, so its height follows the reader
            // count computed above.
            mainGrid.RowDefinitions[2].Height = new GridLength(row3Height);

            List<Button> buttons = new List<Button>();
            GetLogicalChildCollection(objPopWindow, buttons);

            Button btnContinue = buttons.Find(x => x.Name == "btnContinue");
            Button btnCancel = buttons.Find(x => x.Name == "btnCancel");

            // The buttons are bound here: Continue applies the settings and closes the dialog, and
            // Cancel only closes it.
            btnContinue.Command = ContinueCommand;
            btnCancel.Command = CancelCommand;

            // Height and MaxHeight use the same value, so the user cannot make the window taller
            // than the list needs.
            objPopWindow.Height = height;
            objPopWindow.Width = 480;
            objPopWindow.MaxHeight = height;
            objPopWindow.MaxWidth = 480;
            objPopWindow.Owner = System.Windows.Application.Current.MainWindow;
            objPopWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until ContinueAction or CancelAction closes the window.
            objPopWindow.ShowDialog();
        }

        private void ContinueAction(object commandParameter)
        {
            // The result is reported through ApplyToAllReaderStatusMessage, since
            // ApplyConfigurationToAllReaders catches its own errors. The window is closed after
            // the apply has finished.
            ApplyConfigurationToAllReaders();
            objPopWindow.Close();
        }

        private void CancelAction(object commandParameter)
        {
            objPopWindow.Close();
        }

        private void LoadFromFile(string filePath)
        {
            if (!File.Exists(filePath))
                return;

            // The stream is opened before the try, so an error while opening it leaves this method
            // without setting a failure message. Once the stream is open, the finally closes it on
            // every path.
            FileStream fs = new FileStream(filePath, FileMode.Open);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // ReaderSettingsBinder decides which types the formatter may create while reading.
                // A type outside its list raises SerializationException, which the first catch
                // reports as a failed load.
                formatter.Binder = new ReaderSettingsBinder();
                ReaderSettings rs = (ReaderSettings)formatter.Deserialize(fs);
                IsLoadSuccess = true;
                // This text is often replaced. When connected readers exist, SetReaderSetting
                // overwrites it with the apply-to-all result before the two RaisePropertyChanged
                // calls, so the user sees that text instead. With no connected readers, this text
                // is what shows.
                LoadConfigStatusMessage = "Successfully loaded configuration from " + filePath;

                SetReaderSetting(rs);
                RaisePropertyChanged("IsLoadSuccess");

                RaisePropertyChanged("LoadConfigStatusMessage");
            }
            catch (SerializationException)
            {
                IsLoadSuccess = false;
                LoadConfigStatusMessage = "Failed to load configuration from " + filePath;
                RaisePropertyChanged("IsLoadSuccess");
                RaisePropertyChanged("LoadConfigStatusMessage");
            }
            catch (Exception)
            {
                IsLoadSuccess = false;
                LoadConfigStatusMessage = "Failed to load configuration from " + filePath;
                RaisePropertyChanged("IsLoadSuccess");
                RaisePropertyChanged("LoadConfigStatusMessage");
            }
            finally
            {
                fs.Close();
            }
        }

        private void SaveToFile(string filePath)
        {
            // Subscribes the clear handler and starts the five-second timer before writing. The
            // message set below is therefore cleared five seconds after this call began.
            configStatusMessageTimer.Tick += configStatusMessageTimer_Tick;
            configStatusMessageTimer.Start();


            // Any existing file at the path is removed, then a new one is created.
            if (File.Exists(filePath))
                File.Delete(filePath);

            FileStream fs = new FileStream(filePath, FileMode.Create);

            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                // GetReaderSetting reads the live state of the selected reader. If it throws, the
                // exception lands in the catches below as a save failure, leaving behind the newly
                // created, empty file.
                ReaderSettings rs = GetReaderSetting();


                formatter.Serialize(fs, rs);
                IsSaveSuccess = true;
                SaveConfigStatusMessage = "Successfully saved configuration.";
                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");
            }
            catch (SerializationException)
            {
                IsSaveSuccess = false;
                SaveConfigStatusMessage = "Failed to save configuration.";
                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");
            }
            catch (Exception)
            {
                IsSaveSuccess = false;
                SaveConfigStatusMessage = "Failed to save configuration.";
                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");

            }
            finally
            {
                fs.Close();
            }

        }
        private void SaveToRFIDConfigFile(string filePath)
        {
            configStatusMessageTimer.Tick += configStatusMessageTimer_Tick;
            configStatusMessageTimer.Start();


            if (File.Exists(filePath))
                File.Delete(filePath);

            try
            {
                // Both flags are switched for the duration of the adapter call.
                // LoadOnlineSettingsToScanner is set back to true on every exit path.
                // isSaveRFDConfigFile is cleared only when SaveReaderConfig returns true.
                Globals.isSaveRFDConfigFile = true;
                RFIDReaderTool.ConfigSettings.ScannerPropertyGrid.LoadOnlineSettingsToScanner = false;

                ReaderSettings rs = GetReaderSetting();

                // rs is passed by ref, so SaveReaderConfig may fill or replace it. Success is
                // taken from its bool result. The online scanner object from
                // EditReaderConfiguration is passed along.
                if (ConfigSettingsAdapter.SaveReaderConfig(filePath, ref rs, Globals.SelectedReader, EditReaderConfiguration.onlineScannerObj))
                {
                    Globals.isSaveRFDConfigFile = false;
                    RFIDReaderTool.ConfigSettings.ScannerPropertyGrid.LoadOnlineSettingsToScanner = true;
                    IsSaveSuccess = true;
                    SaveConfigStatusMessage = "Successfully saved configuration.";
                    RaisePropertyChanged("IsSaveSuccess");
                    RaisePropertyChanged("SaveConfigStatusMessage");
                }
                else
                {
                    RFIDReaderTool.ConfigSettings.ScannerPropertyGrid.LoadOnlineSettingsToScanner = true;
                    IsSaveSuccess = false;
                    SaveConfigStatusMessage = "Failed to save configuration.";
                    RaisePropertyChanged("IsSaveSuccess");
                    RaisePropertyChanged("SaveConfigStatusMessage");
                }

            }
            catch (Exception)
            {
                RFIDReaderTool.ConfigSettings.ScannerPropertyGrid.LoadOnlineSettingsToScanner = true;
                IsSaveSuccess = false;
                SaveConfigStatusMessage = "Failed to save configuration.";
                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");
            }

        }
        /// <summary>
        /// Serializes the same snapshot as SaveToFile, but its messages name the path. It does not
        /// delete an existing file first (FileMode.Create truncates it instead) and starts no clear
        /// timer.
        /// </summary>
        private void PrintToFile(string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Create);

            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                ReaderSettings rs = GetReaderSetting();


                formatter.Serialize(fs, rs);
                IsSaveSuccess = true;
                SaveConfigStatusMessage = "Configuration downloaded to " + filePath;

                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");
            }
            catch (SerializationException)
            {
                IsSaveSuccess = false;
                SaveConfigStatusMessage = "Failed to download configuration to " + filePath;
                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");
            }
            catch (Exception)
            {
                IsSaveSuccess = false;
                SaveConfigStatusMessage = "Failed to download configuration to " + filePath;
                RaisePropertyChanged("IsSaveSuccess");
                RaisePropertyChanged("SaveConfigStatusMessage");

            }
            finally
            {
                fs.Close();
            }

        }

        /// <summary>
        /// Writes a deserialized ReaderSettings onto the target readers and sets the load and
        /// apply-to-all status. It returns true on every path. With no connected readers, nothing
        /// is applied and no status changes.
        /// </summary>
        private bool SetReaderSetting(ReaderSettings readerSettings)
        {
            try
            {

                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any())
                {
                    List<ushort> availableAntennaList;
                    ObservableList<IReader> tempReaders;
                    // Targets a one-item list holding the selected reader, or the shared
                    // connected-reader list itself.
                    if (LoadToCurrentReaderOnly == true)
                    {
                        tempReaders = new ObservableList<IReader>();
                        tempReaders.Add(Globals.SelectedReader);
                    }
                    else
                        tempReaders = Globals.ConnectedReaders;

                    foreach (IReader reader in tempReaders)
                    {
                        availableAntennaList = new List<ushort>();

                        //set antenna list
                        if (reader.Config != null)
                        {
                            // AAR devices take their antenna set from the file: the reader's
                            // AntennasString is replaced, and the string is parsed by
                            // NumberStringToList with 65535 passed. Other readers keep their own
                            // AvailableAntennas.
                            if (reader.isAARDevice)
                            {
                                reader.AntennasString = readerSettings.AntennasString;
                                availableAntennaList.AddRange(readerSettings.AntennasString.NumberStringToList(65535));
                            }
                            else
                                availableAntennaList = reader.Config.AvailableAntennas.ToList();
                        }
                        //set tag storage
                        if (reader.Config != null)
                        {
                            rfid.api.TagStorageSettings ts = reader.Config.GetTagStorageSettings();
                            ts.MaxTagIDLength = readerSettings.MaxTagIdLength;
                            reader.Config.SetTagStorageSettings(ts);

                            // Settings for antennas the target lacks are skipped. A file holding
                            // antennas 1 to 8 applied to a reader with four antennas changes only
                            // antennas 1 to 4.
                            foreach (KeyValuePair<int, AntennaAdvancedSetting> pair in readerSettings.AdvancedSettings)
                            {
                                ushort antennaID = (ushort)pair.Key;
                                AntennaAdvancedSetting advSetting = pair.Value;

                                if (availableAntennaList.Contains(antennaID))
                                {
                                    // Reads the antenna's current singulation control, overwrites
                                    // five fields from the file and writes it back. Any field not
                                    // listed keeps the reader's value.
                                    rfid.api.Antennas.SingulationControl singulationControl = reader.Config.GetSingulationControl(antennaID);

                                    //set singulation settings
                                    singulationControl.Session = advSetting.SESSION;
                                    singulationControl.Action.PerformStateAwareSingulationAction = advSetting.PerformStateAwareSingulationAction;
                                    singulationControl.Action.InventoryState = advSetting.INVENTORY_STATE;
                                    singulationControl.Action.SLFlag = advSetting.SL_FLAG;
                                    singulationControl.TagPopulation = (ushort)advSetting.TagPopulation;

                                    reader.Config.SetSingulationControl(singulationControl, antennaID);
                                }
                            }

                            // Called once, after the singulation settings of all antennas have
                            // been written.
                            reader.RefreshAdvancedAntennas();

                            foreach (KeyValuePair<int, AntennaGeneralSetting> pair in readerSettings.AntennaGeneralSettings)
                            {
                                ushort antennaID = (ushort)pair.Key;
                                AntennaGeneralSetting genSetting = pair.Value;

                                if (availableAntennaList.Contains(antennaID))
                                {
                                    // The per-antenna arrays are indexed by antennaID % 9,
                                    // matching GetReaderSetting. Antenna 3 uses slot 3 and antenna
                                    // 9 uses slot 0.
                                    reader.AntennaColorID[antennaID % 9] = genSetting.ColorID;
                                    reader.AntennaEnableForReads[antennaID % 9] = genSetting.EnableForReads;
                                    reader.AntennaStopTriggerActive[antennaID % 9] = genSetting.StopTriggerActive;
                                    // On each pass a new one-entry dictionary holding this
                                    // antenna's power index, RF mode table index and stop trigger
                                    // is assigned to AntennaRfConfigs.
                                    Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig> d = new Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig>();
                                    rfid.api.Antennas.AntennaRfConfig rFAntennaConfig = new rfid.api.Antennas.AntennaRfConfig();
                                    rFAntennaConfig.TransmitPowerIndex = genSetting.PowerIndex;
                                    rFAntennaConfig.RfModeTableIndex = genSetting.RFModeTableIndex;
                                    rFAntennaConfig.AntennaStopTriggerConfig.StopTriggerType = genSetting.StopTriggerType;

                                    rFAntennaConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = genSetting.StopConditionValue;
                                    KeyValuePair<ushort, rfid.api.Antennas.AntennaRfConfig> pair1 = new KeyValuePair<ushort, rfid.api.Antennas.AntennaRfConfig>(antennaID, rFAntennaConfig);
                                    d.Add(pair1.Key, pair1.Value);
                                    reader.AntennaRfConfigs = d;
                                }
                            }
                            // Called after every antenna's general settings have been assigned.
                            reader.RefreshAntennas();

                            //load tag trigger settings
                            readerSettings.fxTriggerInfo.SetReaderTriggerInfo(reader);

                            //load GPO settings
                            reader.GPOTriggers.Clear();

                            // The reader's GPO list was cleared first, so only the file's triggers
                            // remain. Ports outside 1 to GPO.Length are dropped: with four GPO
                            // ports, ports 0 and 5 are skipped. The same trigger objects go to
                            // every target reader, and GPOPortCount is rewritten for each one.
                            foreach (GPOTrigger gpoSetting in readerSettings.GPOTriggerSettings)
                            {
                                ushort gpoPort = gpoSetting.Port;
                                gpoSetting.GPOPortCount = reader.Config.GPO.Length;
                                if (gpoPort > 0 && gpoPort <= reader.Config.GPO.Length)
                                {
                                    reader.GPOTriggers.Add(gpoSetting);
                                }
                            }

                        }

                        //Load Serial and Bluetooth properties - this need to be set only after tag storage settings and all other config are done
                        //save and reboot must be called after this
                        if (reader.ReaderType == READERTYPE.FX && !reader.isAARDevice)
                        {
                            try
                            {


                                // Serial and Bluetooth settings are in separate try blocks, so a
                                // failure in one does not stop the other. Errors in either are
                                // ignored, and the load still reports success.
                                reader.SerialPortConfig = (rfid.api.SerialPortConfig)readerSettings.serialPortConfig;
                                reader.SetSerialPortConfig(reader.SerialPortConfig);
                            }
                            catch (System.Exception ex)
                            {

                            }

                            try
                            {
                                reader.BluetoothInfo = (rfid.api.BluetoothInfo)readerSettings.bluetoothInfo;
                                reader.SetBluetoothInfo(reader.BluetoothInfo);
                            }
                            catch (System.Exception ex)
                            {
                            }
                        }
                    }
                    // Success puts the same text into both the load and the apply-to-all status.
                    // Only the apply-to-all names are raised here; LoadFromFile raises the load
                    // ones.
                    IsLoadSuccess = IsApplyToAllSuccess = true;
                    LoadConfigStatusMessage = ApplyToAllReaderStatusMessage = "Successfully applied configuration to All connected Readers.";

                    RaisePropertyChanged("IsApplyToAllSuccess");
                    RaisePropertyChanged("ApplyToAllReaderStatusMessage");
                }
            }
            catch (Exception)
            {
                // Any exception while applying, for any reader, stops the loop. Readers handled
                // earlier keep what was already applied.
                IsLoadSuccess = IsApplyToAllSuccess = false;
                LoadConfigStatusMessage = ApplyToAllReaderStatusMessage = "Failed to apply configuration to All connected Readers.";
                RaisePropertyChanged("IsLoadSuccess");
                RaisePropertyChanged("IsApplyToAllSuccess");
                RaisePropertyChanged("LoadConfigStatusMessage");
                RaisePropertyChanged("ApplyToAllReaderStatusMessage");
            }

            return true;
        }

        private ReaderSettings GetReaderSetting()
        {
            // The collections start empty. With no reader or no Config, the snapshot carries empty
            // collections and default values.
            ReaderSettings readerSettings = new ReaderSettings()
            {
                AdvancedSettings = new Dictionary<int, AntennaAdvancedSetting>(),
                AntennaGeneralSettings = new Dictionary<int, AntennaGeneralSetting>(),
                GPOTriggerSettings = new List<GPOTrigger>()
            };

            IReader selectedReader = Globals.SelectedReader;

            if (selectedReader != null && selectedReader.Config != null)
            {
                List<ushort> availableAntennaList;
                if (selectedReader.isAARDevice)
                {
                    // For AAR devices the antenna list comes from the reader's AntennasString,
                    // parsed the same way SetReaderSetting parses it.
                    availableAntennaList = selectedReader.AntennasString.NumberStringToList(65535);
                }
                else
                    availableAntennaList = selectedReader.Config.AvailableAntennas.ToList();

                foreach (ushort antennaID in availableAntennaList)
                {
                    rfid.api.Antennas.SingulationControl singulationControl = selectedReader.Config.GetSingulationControl(antennaID);
                    AntennaAdvancedSetting advSetting = new AntennaAdvancedSetting()
                    {
                        SESSION = singulationControl.Session,
                        PerformStateAwareSingulationAction = singulationControl.Action.PerformStateAwareSingulationAction,
                        INVENTORY_STATE = singulationControl.Action.InventoryState,
                        SL_FLAG = singulationControl.Action.SLFlag,
                        TagPopulation = singulationControl.TagPopulation
                    };

                    readerSettings.AdvancedSettings.Add((int)antennaID, advSetting);

                    // The indexer throws if AntennaRfConfigs has no entry for an available
                    // antenna. The exception reaches the caller, which reports a failed save.
                    rfid.api.Antennas.AntennaRfConfig rFChannelIndex = selectedReader.AntennaRfConfigs[antennaID];
                    // Reads the display settings from the antennaID % 9 slots, the same slots
                    // SetReaderSetting writes, so a save followed by a load puts each value back
                    // in the same slot.
                    AntennaGeneralSetting genSetting = new AntennaGeneralSetting()
                    {
                        ColorID = selectedReader.AntennaColorID[antennaID % 9],
                        EnableForReads = selectedReader.AntennaEnableForReads[antennaID % 9],
                        PowerIndex = rFChannelIndex.TransmitPowerIndex,
                        RFModeTableIndex = rFChannelIndex.RfModeTableIndex,
                        StopTriggerActive = selectedReader.AntennaStopTriggerActive[antennaID % 9],
                        StopTriggerType = rFChannelIndex.AntennaStopTriggerConfig.StopTriggerType,
                        StopConditionValue = rFChannelIndex.AntennaStopTriggerConfig.AntennaStopConditionValue
                    };
                    readerSettings.AntennaGeneralSettings.Add((int)antennaID, genSetting);
                }

                readerSettings.AntennasString = selectedReader.AntennasString;
                readerSettings.MaxTagIdLength = selectedReader.Config.GetTagStorageSettings().MaxTagIDLength;
                readerSettings.GPOTriggerSettings.AddRange(selectedReader.GPOTriggers);
                readerSettings.fxTriggerInfo = new RFIDReaderTool.Common.Model.FxReader.FxTriggerInfo(selectedReader);

                // For non-AAR FX readers, serial and Bluetooth settings are fetched fresh, stored
                // back on the reader, and wrapped in serializable types. If either fetch throws,
                // that field of the snapshot is left unset.
                if (selectedReader.ReaderType == READERTYPE.FX && !selectedReader.isAARDevice)
                {
                    //load serial port connections
                    try
                    {
                        selectedReader.SerialPortConfig = selectedReader.GetSerialPortConfig();
                        readerSettings.serialPortConfig = new SerializableSerialPortConfig(selectedReader.SerialPortConfig);
                    }
                    catch (System.Exception ex)
                    {
                    }

                    try
                    {
                        selectedReader.BluetoothInfo = selectedReader.GetBluetoothInfo();

                        readerSettings.bluetoothInfo = new SerializableBluetoothInfo(selectedReader.BluetoothInfo);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
            }

            return readerSettings;
        }

        /// <summary>
        /// Copies tag storage, singulation and antenna RF settings from Globals.SelectedReader to
        /// every connected reader, the selected reader included. The result goes to
        /// ApplyToAllReaderStatusMessage.
        /// </summary>
        private void ApplyConfigurationToAllReaders()
        {
            try
            {
                if (Globals.ConnectedReaders != null && Globals.ConnectedReaders.Any())
                {
                    List<int> availableAntennaList;
                    foreach (IReader reader in Globals.ConnectedReaders)
                    {
                        availableAntennaList = new List<int>();
                        // The target's antenna IDs are gathered as int so that Contains can test
                        // the selected reader's IDs.
                        foreach (int id in reader.Config.AvailableAntennas)
                        {
                            availableAntennaList.Add(id);
                        }

                        if (reader.Config != null)
                        {
                            rfid.api.TagStorageSettings ts = reader.Config.GetTagStorageSettings();
                            // Only MaxTagIDLength comes from the source. The target's other tag
                            // storage fields are written back unchanged.
                            ts.MaxTagIDLength = Globals.SelectedReader.Config.GetTagStorageSettings().MaxTagIDLength;
                            reader.Config.SetTagStorageSettings(ts);

                            foreach (int antennaID in Globals.SelectedReader.Config.AvailableAntennas)
                            {
                                if (availableAntennaList.Contains(antennaID))
                                {
                                    rfid.api.Antennas.SingulationControl singulationControl = Globals.SelectedReader.Config.GetSingulationControl((ushort)antennaID);
                                    // The target's current control is read, five fields are copied
                                    // from the source, and it is written back. Antennas the target
                                    // lacks are skipped.
                                    rfid.api.Antennas.SingulationControl singulationControlFrom = reader.Config.GetSingulationControl((ushort)antennaID);
                                    //set singulation settings
                                    singulationControlFrom.Session = singulationControl.Session;
                                    singulationControlFrom.Action.PerformStateAwareSingulationAction = singulationControl.Action.PerformStateAwareSingulationAction;
                                    singulationControlFrom.Action.InventoryState = singulationControl.Action.InventoryState;
                                    singulationControlFrom.Action.SLFlag = singulationControl.Action.SLFlag;
                                    singulationControlFrom.TagPopulation = singulationControl.TagPopulation;

                                    reader.Config.SetSingulationControl(singulationControlFrom, (ushort)antennaID);
                                }
                            }

                            //load antenna settings
                            foreach (ushort antennaID in Globals.SelectedReader.Config.AvailableAntennas)
                            {
                                // Takes the source antenna's RF config and copies its display
                                // slots, power index, RF mode index and stop trigger. Slots use
                                // antennaID % 9, as in SetReaderSetting.
                                rfid.api.Antennas.AntennaRfConfig rFchannelIndex = Globals.SelectedReader.AntennaRfConfigs[antennaID];

                                reader.AntennaColorID[antennaID % 9] = Globals.SelectedReader.AntennaColorID[antennaID % 9];
                                reader.AntennaEnableForReads[antennaID % 9] = Globals.SelectedReader.AntennaEnableForReads[antennaID % 9];
                                reader.AntennaStopTriggerActive[antennaID % 9] = Globals.SelectedReader.AntennaStopTriggerActive[antennaID % 9];
                                Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig> d = new Dictionary<ushort, rfid.api.Antennas.AntennaRfConfig>();
                                rfid.api.Antennas.AntennaRfConfig rFAntennaConfig = new rfid.api.Antennas.AntennaRfConfig();
                                rFAntennaConfig.TransmitPowerIndex = rFchannelIndex.TransmitPowerIndex;

                                rFAntennaConfig.RfModeTableIndex = rFchannelIndex.RfModeTableIndex;
                                rFAntennaConfig.AntennaStopTriggerConfig.StopTriggerType = rFchannelIndex.AntennaStopTriggerConfig.StopTriggerType;
                                rFAntennaConfig.AntennaStopTriggerConfig.AntennaStopConditionValue = rFchannelIndex.AntennaStopTriggerConfig.AntennaStopConditionValue;
                                KeyValuePair<ushort, rfid.api.Antennas.AntennaRfConfig> pair1 = new KeyValuePair<ushort, rfid.api.Antennas.AntennaRfConfig>(antennaID, rFAntennaConfig);
                                d.Add(pair1.Key, pair1.Value);
                                reader.AntennaRfConfigs = d;
                                // The RF mode is also written straight to the target's Config,
                                // built from the source's RF mode table index with 0 as the second
                                // RFMode argument.
                                rfid.api.Antennas.RFMode pairValRfMode = new rfid.api.Antennas.RFMode(rFchannelIndex.RfModeTableIndex, 0);
                                reader.Config.SetAntennaRFMode(pairValRfMode, antennaID);

                            }
                        }
                    }

                    // Reached only when every reader was processed without an exception.
                    IsApplyToAllSuccess = true;
                    ApplyToAllReaderStatusMessage = "Successfully applied configuration to All connected Readers.";

                    RaisePropertyChanged("IsApplyToAllSuccess");
                    RaisePropertyChanged("ApplyToAllReaderStatusMessage");
                }
            }
            catch (Exception)
            {


                IsApplyToAllSuccess = false;
                ApplyToAllReaderStatusMessage = "Failed to apply configuration to All connected Readers.";
                RaisePropertyChanged("IsApplyToAllSuccess");
                RaisePropertyChanged("ApplyToAllReaderStatusMessage");

            }

        }
        void configStatusMessageTimer_Tick(object sender, EventArgs e)
        {
            // Uses a direct cast rather than as, so a sender that is not a DispatcherTimer throws.
            // It clears the save message and stops the timer, so each Start gives a single tick.
            DispatcherTimer dt = (DispatcherTimer)sender;
            SaveConfigStatusMessage = string.Empty;
            RaisePropertyChanged("SaveConfigStatusMessage");
            dt.Stop();
        }
        void savePrintParametersStatusMessageTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = (DispatcherTimer)sender;
            PrintStatusMessage = string.Empty;
            RaisePropertyChanged("PrintStatusMessage");
            dt.Stop();
        }


        /// <summary>
        /// Depth-first walk of the logical tree that collects every descendant of type T in
        /// pre-order. It keeps descending into matches, so a StackPanel nested in a StackPanel is
        /// collected after its parent. Children that are not DependencyObjects, such as plain
        /// strings, are skipped.
        /// </summary>
        private void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            IEnumerable children = LogicalTreeHelper.GetChildren(parent);

            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        #endregion

        #region Report Generation

        /// <summary>
        /// Copied from Globals when the instance is constructed. A later change to the Globals
        /// paths does not reach these fields.
        /// </summary>
        string ConfigDir = Globals.ConfigurationFilesPath;
        string ReportDir = Globals.DataFilesPath;

        /// <summary>
        /// Static and shared by every render, and RenderReaderParametersReport takes it.
        /// </summary>
        private static readonly Object _lock = new Object();

        public List<string> PaperSizes
        {
            get
            {
                // A new list is built on each read. The names must match the switch in
                // RenderReaderParametersReport, which treats any other value as Letter.
                return new List<string>() { "Letter", "A4", "Legal", "LegalExtra", "Tabloid" };
            }
        }
        private string _paperSize = "Letter";
        public string PaperSize
        {
            get
            {
                return _paperSize;
            }

            set
            {
                SetProperty<string>(ref _paperSize, value);
                // Raising ReaderParametersReport makes bound viewers read it again, which renders
                // the whole report anew with the new paper size.
                RaisePropertyChanged("ReaderParametersReport");
            }
        }
        public bool IsLandscape
        {
            get
            {
                return _isLandscape;
            }

            set
            {
                SetProperty(ref _isLandscape, value);
                // IsPortrait is derived from the same field. A change event is raised for it only
                // when the new value is false.
                if (value == false)
                    RaisePropertyChanged("IsPortrait");
                RaisePropertyChanged("ReaderParametersReport");
            }
        }
        public bool IsPortrait
        {
            get
            {
                return !_isLandscape;
            }
        }

        private double _left = Convert.ToDouble(0.75);
        public double Left
        {
            get
            {
                return _left;
            }

            set
            {
                // Margins are in inches and are multiplied by 96 when rendering, giving WPF's
                // 1/96-inch units. Values above 1.3 are reduced to 1.3, and no lower bound is
                // applied. For example, 2 becomes 1.3, which is 124.8 units.
                if (value > 1.3)
                    value = 1.3;

                SetProperty(ref _left, value);
                RaisePropertyChanged("ReaderParametersReport");
            }
        }
        private double _right = Convert.ToDouble(0.75);
        public double Right
        {
            get
            {
                return _right;
            }

            set
            {
                if (value > 1.3)
                    value = 1.3;

                SetProperty(ref _right, value);
                RaisePropertyChanged("ReaderParametersReport");
            }
        }
        private double _top = Convert.ToDouble(1);
        public double Top
        {
            get
            {
                return _top;
            }

            set
            {
                // Top and Bottom share the 1.3-inch cap. Larger values reduce the number of
                // content lines per page.
                if (value > 1.3)
                    value = 1.3;

                SetProperty(ref _top, value);
                RaisePropertyChanged("ReaderParametersReport");
            }
        }
        private double _bottom = Convert.ToDouble(1);
        public double Bottom
        {
            get
            {
                return _bottom;
            }

            set
            {
                if (value > 1.3)
                    value = 1.3;

                SetProperty(ref _bottom, value);
                RaisePropertyChanged("ReaderParametersReport");
            }
        }

        private void CreatePrintReportFilePath()
        {
        }

        private void PrintAction(object commandParameter)
        {
            // Opens the report window as a modal dialog owned by the main window.
            PrintParametersReport reader = new PrintParametersReport();
            Window owner = Window.GetWindow(System.Windows.Application.Current.MainWindow);
            reader.Owner = owner;
            reader.ShowDialog();
        }

        private TextBlock SeparatorLineTextBlock(double separatorLineWidth)
        {
            // Builds a centred, bold TextBlock whose only inline is a 2-unit black horizontal
            // line. The line runs from x=5 to separatorLineWidth + 50, so it is longer than the
            // block's width.
            TextBlock txtBlk = new TextBlock()
            {
                Margin = new Thickness(0, 2, 0, 0),
                FontFamily = new System.Windows.Media.FontFamily("Arial"),
                FontSize = 10,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center,
                Width = separatorLineWidth,
                HorizontalAlignment = HorizontalAlignment.Center,
                Inlines = 
                        { 
						            new Line {
							                     X1 = 5,
							                     Y1 = 0,
							                     X2 = separatorLineWidth + 50,
							                     Y2 = 0,
							                     Stroke = Brushes.Black,
							                     StrokeThickness = 2 } 
					                } 
            };

            return txtBlk;

        }

        /// <summary>
        /// Builds the report twice in one pass. Heading, body and footer TextBlocks are collected
        /// in lists, paginated and placed on FixedPages, while matching paragraphs and tables go
        /// into flowDoc for RTF export. The print status is reset at the start, and any exception
        /// leaves a partly filled document plus a failure message.
        /// </summary>
        private FixedDocument RenderReaderParametersReport()
        {
            // Serializes renders, since each one replaces the shared fixedDoc and flowDoc fields.
            lock (_lock)
            {
                PrintStatusMessage = string.Empty;
                ConfigFilePath = string.Empty;
                IsPrintSuccess = false;
                RaisePropertyChanged("PrintStatusMessage");
                RaisePropertyChanged("ConfigFilePath");
                RaisePropertyChanged("IsPrintSuccess");
                // This dialog is never shown. It only supplies the printable area for the chosen
                // paper size and orientation.
                PrintDialog dlg = new PrintDialog();

                fixedDoc = new FixedDocument();
                flowDoc = new FlowDocument();
                flowDoc.FontFamily = new System.Windows.Media.FontFamily("Arial");
                flowDoc.FontSize = 10;
                // row1List holds the heading repeated on every page, row2List the body lines to
                // paginate, and row3List the footer with its page placeholder.
                List<TextBlock> row1List = new List<TextBlock>();
                List<TextBlock> row2List = new List<TextBlock>();
                List<TextBlock> row3List = new List<TextBlock>();

                try
                {
                    //get printer and invoke properties
                    PageMediaSize media;
                    switch (PaperSize)
                    {
                        case "Letter":
                            media = new PageMediaSize(PageMediaSizeName.NorthAmericaLetter);
                            break;
                        case "A4":
                            media = new PageMediaSize(PageMediaSizeName.ISOA4);
                            break;
                        case "Legal":
                            media = new PageMediaSize(PageMediaSizeName.NorthAmericaLegal);
                            break;
                        case "LegalExtra":
                            media = new PageMediaSize(PageMediaSizeName.NorthAmericaLegalExtra);
                            break;
                        case "Tabloid":
                            media = new PageMediaSize(PageMediaSizeName.NorthAmericaTabloid);
                            break;
                        default:
                            media = new PageMediaSize(PageMediaSizeName.NorthAmericaLetter);
                            break;
                    }

                    dlg.PrintTicket.PageMediaSize = media;
                    dlg.PrintTicket.PageOrientation = (IsLandscape ? PageOrientation.Landscape : PageOrientation.Portrait);

                    double printableAreaWidth = dlg.PrintableAreaWidth;
                    double printableAreaHeight = dlg.PrintableAreaHeight;
                    // The usable width between the margins, less 10 units. A printable width of
                    // 816 with 0.75-inch margins gives 816 - 144 - 10 = 662.
                    double separatorLineWidth = printableAreaWidth - ((Left + Right) * 96) - 10;

                    // Every fixed page gets the full printable size; the margins are applied later
                    // on each FixedPage.
                    fixedDoc.DocumentPaginator.PageSize = new System.Windows.Size(printableAreaWidth, printableAreaHeight);


                    //title
                    TextBlock reportTitleTxtBlk = new TextBlock()
                    {
                        Margin = new Thickness(40, 0, 0, 0),
                        FontFamily = new System.Windows.Media.FontFamily("Arial"),
                        FontSize = 14,
                        FontWeight = FontWeights.Bold,
                        Text = "Reader Parameters  Report - " + Globals.SelectedReader.FriendlyName
                    };

                    row1List.Add(reportTitleTxtBlk);

                    // The same title goes into the flow document, followed by two blank paragraphs
                    // as spacing.
                    Paragraph titlePara = new Paragraph(new Run("Reader Parameters  Report - " + Globals.SelectedReader.FriendlyName)) { FlowDirection = FlowDirection.LeftToRight };
                    titlePara.FontSize = 14;
                    titlePara.FontWeight = FontWeights.Bold;
                    flowDoc.Blocks.Add(titlePara);
                    flowDoc.Blocks.Add(new Paragraph(new Run(" ")) { FlowDirection = FlowDirection.LeftToRight });
                    flowDoc.Blocks.Add(new Paragraph(new Run(" ")) { FlowDirection = FlowDirection.LeftToRight });

                    //subtitle
                    TextBlock reportSubTitleTxtBlk = new TextBlock()
                    {
                        Margin = new Thickness(40, 0, 0, 0),
                        FontFamily = new System.Windows.Media.FontFamily("Arial"),
                        FontSize = 10,
                        FontWeight = FontWeights.Bold,
                        Text = "Reader Summary",
                        VerticalAlignment = VerticalAlignment.Bottom

                    };
                    BitmapImage zebraImageTitle = new BitmapImage();
                    zebraImageTitle.BeginInit();
                    zebraImageTitle.UriSource = new Uri("pack://application:,,,/Assets/zebra.png", UriKind.RelativeOrAbsolute);
                    zebraImageTitle.EndInit();

                    Image zebraLogoTitle = new Image() { Height = 50, Width = 50, Stretch = Stretch.Uniform };
                    zebraLogoTitle.HorizontalAlignment = HorizontalAlignment.Right;
                    zebraLogoTitle.VerticalAlignment = VerticalAlignment.Bottom;
                    zebraLogoTitle.Source = zebraImageTitle;
                    zebraLogoTitle.Margin = new Thickness(0, 0, 0, 0);

                    // Chooses the reader picture. AAR devices come first, then handheld model
                    // names, then model names or numbers containing 7500 or 7000, and a generic
                    // image otherwise. In those last tests && binds tighter than ||, so either the
                    // name or the number may match.
                    BitmapImage readerImageTitle = new BitmapImage();
                    readerImageTitle.BeginInit();
                    if (Globals.SelectedReader.isAARDevice)
                        readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/pixie.png", UriKind.RelativeOrAbsolute);
                    else if (Globals.SelectedReader.ReaderType == READERTYPE.HH)
                    {
                        // Checked in order, so a name containing both G1 and + takes the first
                        // match. Handheld names matching none of the tests get the default
                        // handheld image.
                        if (Globals.SelectedReader.modelName.IndexOf("4030") > -1)
                            readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/RFD40S.png", UriKind.RelativeOrAbsolute);
                        else if (Globals.SelectedReader.modelName.IndexOf("RFD90") > -1)
                            readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/RFD90.png", UriKind.RelativeOrAbsolute);
                        else if (Globals.SelectedReader.modelName.IndexOf("G1") > -1)
                            readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/RFD40PPluse.png", UriKind.RelativeOrAbsolute);
                        else if (Globals.SelectedReader.modelName.IndexOf("+") > -1)
                            readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/RFD40PPluse.png", UriKind.RelativeOrAbsolute);
                        else if (Globals.SelectedReader.modelName.IndexOf("G0") > -1)
                            readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/RFD40P.png", UriKind.RelativeOrAbsolute);
                        else
                            readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/RFD40S.png", UriKind.RelativeOrAbsolute);
                    }

                    else if (!String.IsNullOrEmpty(Globals.SelectedReader.modelName) && Globals.SelectedReader.modelName.Contains("7500") || !String.IsNullOrEmpty(Globals.SelectedReader.modelNumber) && Globals.SelectedReader.modelNumber.Contains("7500"))
                        readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/FX7500.png", UriKind.RelativeOrAbsolute);
                    else if (!String.IsNullOrEmpty(Globals.SelectedReader.modelName) && Globals.SelectedReader.modelName.Contains("7000") || !String.IsNullOrEmpty(Globals.SelectedReader.modelNumber) && Globals.SelectedReader.modelNumber.Contains("7000"))
                        readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/ATR7000.png", UriKind.RelativeOrAbsolute);
                    else
                        readerImageTitle.UriSource = new Uri("pack://application:,,,/Assets/reader.png", UriKind.RelativeOrAbsolute);
                    readerImageTitle.EndInit();

                    Image readerLogoTitle = new Image() { Height = 50, Width = 50, Stretch = Stretch.Uniform };
                    readerLogoTitle.HorizontalAlignment = HorizontalAlignment.Right;
                    readerLogoTitle.VerticalAlignment = VerticalAlignment.Bottom;
                    readerLogoTitle.Source = readerImageTitle;
                    // The left margin pushes the reader image toward the right edge. With a
                    // separator width of 662, it starts 432 units in.
                    readerLogoTitle.Margin = new Thickness(separatorLineWidth - 230, 0, 0, 0);


                    Grid headingGrid = new Grid()
                    {
                        Height = 50
                    };
                    ColumnDefinition headingColumnDefinition1 = new ColumnDefinition();
                    ColumnDefinition headingColumnDefinition2 = new ColumnDefinition();
                    ColumnDefinition headingColumnDefinition3 = new ColumnDefinition();
                    headingColumnDefinition1.Width = new GridLength(separatorLineWidth - 140, GridUnitType.Pixel);
                    headingColumnDefinition2.Width = new GridLength(70, GridUnitType.Pixel);
                    headingColumnDefinition3.Width = new GridLength(70, GridUnitType.Pixel);

                    headingGrid.ColumnDefinitions.Add(headingColumnDefinition1);
                    headingGrid.ColumnDefinitions.Add(headingColumnDefinition2);
                    headingGrid.ColumnDefinitions.Add(headingColumnDefinition3);


                    Grid.SetColumn(reportSubTitleTxtBlk, 0);
                    Grid.SetColumn(zebraLogoTitle, 1);
                    Grid.SetColumn(readerLogoTitle, 2);

                    // The subtitle and both images sit in a horizontal panel placed inside a
                    // TextBlock, so the heading fits in row2List, which holds TextBlocks only.
                    StackPanel headingTextPanel = new StackPanel();
                    headingTextPanel.Orientation = Orientation.Horizontal;
                    headingTextPanel.Children.Add(reportSubTitleTxtBlk);
                    headingTextPanel.Children.Add(readerLogoTitle);
                    headingTextPanel.Children.Add(zebraLogoTitle);


                    var tempSummaryText = new TextBlock()
                    {
                        Margin = new Thickness(0, 5, 0, 0)
                    };
                    tempSummaryText.Inlines.Add(headingTextPanel);
                    row2List.Add(tempSummaryText);
                    row2List.Add(SeparatorLineTextBlock(separatorLineWidth));

                    // Three-column table for the flow document: the summary title, then the reader
                    // image and the logo, each 70 units wide.
                    Table readerSummaryTable = new Table();
                    readerSummaryTable.BorderBrush = System.Windows.Media.Brushes.White;
                    readerSummaryTable.BorderThickness = new Thickness(1);
                    TableRow readerSummaryTableRow = new TableRow();

                    TableColumn readerSummaryColumn1 = new TableColumn();
                    readerSummaryColumn1.Width = new GridLength(separatorLineWidth - 140);
                    readerSummaryTable.Columns.Add(readerSummaryColumn1);

                    TableColumn readerSummaryColumn2 = new TableColumn();
                    readerSummaryColumn2.Width = new GridLength(70);
                    readerSummaryTable.Columns.Add(readerSummaryColumn2);

                    TableColumn readerSummaryColumn3 = new TableColumn();
                    readerSummaryColumn3.Width = new GridLength(70);
                    readerSummaryTable.Columns.Add(readerSummaryColumn3);


                    Paragraph readerTitlePara = new Paragraph(new Run("Reader Summary"));
                    readerTitlePara.FontWeight = FontWeights.Bold;
                    readerTitlePara.Margin = new Thickness(0, 40, 0, 0);
                    readerSummaryTableRow.Cells.Add(new TableCell(readerTitlePara));


                    //add Images
                    Image readerLogo = new Image() { Height = 60, Width = 78, Stretch = Stretch.Uniform };
                    readerLogo.Source = readerImageTitle;
                    Paragraph readerLogoPara = new Paragraph();
                    readerLogoPara.TextAlignment = TextAlignment.Center;
                    readerLogoPara.Inlines.Add(readerLogo);
                    readerLogoPara.Margin = new Thickness(0, 0, 0, 0);
                    readerSummaryTableRow.Cells.Add(new TableCell(readerLogoPara));

                    BitmapImage zebraImage = new BitmapImage();
                    zebraImage.BeginInit();
                    zebraImage.UriSource = new Uri("pack://application:,,,/Assets/zebra.png", UriKind.RelativeOrAbsolute);
                    zebraImage.EndInit();
                    zebraImage.Freeze();

                    Image zebraLogo = new Image() { Height = 50, Stretch = Stretch.Uniform };
                    zebraLogo.Source = zebraImage;
                    Paragraph zebraLogoPara = new Paragraph();
                    zebraLogoPara.TextAlignment = TextAlignment.Center;
                    zebraLogoPara.Inlines.Add(zebraLogo);
                    zebraLogoPara.Margin = new Thickness(0, 0, 0, 0);
                    readerSummaryTableRow.Cells.Add(new TableCell(zebraLogoPara));

                    readerSummaryTable.RowGroups.Add(new TableRowGroup());
                    readerSummaryTable.RowGroups[0].Rows.Add(readerSummaryTableRow);
                    flowDoc.Blocks.Add(readerSummaryTable);

                    //add Canvas
                    Canvas myCanvas = new Canvas();
                    // Draws the separator line on a canvas and renders it to a 96-DPI bitmap, so
                    // the flow document gets it as an image. The same bitmap is reused under the
                    // parameters heading.
                    myCanvas.Children.Add(new System.Windows.Shapes.Path()
                    {
                        StrokeThickness = 2,
                        Stroke = Brushes.Black,
                        Data = new LineGeometry(new Point(0, 0), new Point(separatorLineWidth, 0))
                    });
                    myCanvas.Width = separatorLineWidth;
                    myCanvas.Height = 5;
                    // Measure and Arrange must run before rendering, because the canvas is never
                    // part of a displayed tree.
                    myCanvas.Measure(new System.Windows.Size((int)myCanvas.Width, (int)myCanvas.Height));
                    myCanvas.Arrange(new System.Windows.Rect(new System.Windows.Size((int)myCanvas.Width, (int)myCanvas.Height)));
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)myCanvas.Width, (int)myCanvas.Height, 96, 96, PixelFormats.Pbgra32);
                    bmp.Render(myCanvas);

                    Image lineImage = new Image();
                    lineImage.Source = bmp;
                    Paragraph paraImage = new Paragraph();
                    paraImage.Inlines.Add(lineImage);
                    paraImage.Margin = new Thickness(0, 0, 0, 0);
                    flowDoc.Blocks.Add(paraImage);


                    // Adds seven summary lines, each to both documents. The tab counts in the
                    // formats line the values up under one another.
                    for (int i = 0; i < 7; i++)
                    {
                        TextBlock txtBlk = new TextBlock()
                        {
                            Margin = new Thickness(80, 0, 0, 0),
                            FontFamily = new System.Windows.Media.FontFamily("Arial"),
                            FontSize = 10,
                            FontWeight = FontWeights.Normal,
                        };
                        switch (i.ToString())
                        {
                            case "0":
                                txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Reader Name: ", Globals.SelectedReader.FriendlyName);
                                break;
                            case "1":
                                // For model numbers containing 9500, the host name is the first
                                // dot-separated label of discoverHostName in upper case:
                                // reader01.local becomes READER01.
                                if (Globals.SelectedReader.modelNumber.Contains("9500"))
                                    txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Host Name: ", Globals.SelectedReader.discoverHostName.Split('.')[0].ToUpper());
                                else
                                    txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Host Name: ", Globals.SelectedReader.ReaderName);
                                break;
                            case "2":
                                txtBlk.Text = String.Format("{0}\t\t\t\t\t{1}", "Model: ", Globals.SelectedReader.Model);
                                break;
                            case "3":
                                // An IP field starting with com in any case, or an AAR device, is
                                // labelled as a COM port instead of an IP address.
                                if (Globals.SelectedReader.IP.ToLower().StartsWith("com") || Globals.SelectedReader.isAARDevice)
                                    txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Comport:   ", Globals.SelectedReader.IP);
                                else
                                    txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Ip Addres: ", Globals.SelectedReader.IP);
                                break;
                            case "4":
                                // A reader that is not connected leaves this line's text empty,
                                // but an empty line is still added to both documents.
                                if (!Globals.SelectedReader.IsConnected)
                                    break;
                                txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Firmware version:", Globals.SelectedReader.firmwareVersion);
                                break;
                            case "5":
                                txtBlk.Text = String.Format("{0}\t\t\t\t{1}", "Serial Number: ", Globals.SelectedReader.isAARDevice ? Globals.SelectedReader.ReaderID : Globals.SelectedReader.SerialNumber);
                                break;
                            case "6":
                                // HH readers report MfgDate directly. Other readers have the date
                                // worked out from the serial number.
                                txtBlk.Text = String.Format("{0}\t\t\t{1}", "Manufacture Date: ", Globals.SelectedReader.ReaderType == READERTYPE.HH ? Globals.SelectedReader.MfgDate : GetManufacturingDate(Globals.SelectedReader.SerialNumber));
                                break;
                        }

                        row2List.Add(txtBlk);
                        flowDoc.Blocks.Add(new Paragraph(new Run(txtBlk.Text)) { FlowDirection = FlowDirection.LeftToRight });
                    }
                    row2List.Add(new TextBlock() { Height = 20, Text = " " });
                    flowDoc.Blocks.Add(new Paragraph(new Run(" ")) { FlowDirection = FlowDirection.LeftToRight });
                    try
                    {

                        // Per-antenna parameters are listed only for a connected reader. Any
                        // exception in this block ends the listing, but the lines already added
                        // stay in both documents.
                        if (Globals.SelectedReader.IsConnected)
                        {
                            //Doc2
                            TextBlock readerTitleTxtBlk = new TextBlock()
                            {
                                Margin = new Thickness(40, 0, 0, 0),
                                FontFamily = new System.Windows.Media.FontFamily("Arial"),
                                FontSize = 10,
                                FontWeight = FontWeights.Bold,
                                Text = "Reader Parameters"
                            };
                            row2List.Add(readerTitleTxtBlk);
                            row2List.Add(SeparatorLineTextBlock(separatorLineWidth));

                            Paragraph readerParaHeading = new Paragraph(new Run("Reader Parameters")) { FlowDirection = FlowDirection.LeftToRight };
                            readerParaHeading.FontWeight = FontWeights.Bold;
                            readerParaHeading.FontSize = 10;
                            flowDoc.Blocks.Add(readerParaHeading);
                            Image image = new Image();
                            image.Source = bmp;
                            Paragraph paraHeader = new Paragraph();
                            paraHeader.Inlines.Add(image);
                            paraHeader.Margin = new Thickness(0, 0, 0, 0);
                            flowDoc.Blocks.Add(paraHeader);
                            rfid.api.Antennas.SingulationControl singulationControl = new rfid.api.Antennas.SingulationControl();
                            rfid.api.Antennas.AntennaRfConfig rFChannelIndex = new rfid.api.Antennas.AntennaRfConfig();
                            rfid.api.TagStorageSettings tagSettings = Globals.SelectedReader.Config.GetTagStorageSettings();

                            foreach (ushort antennaID in Globals.SelectedReader.Config.AvailableAntennas)
                            {
                                singulationControl = Globals.SelectedReader.Config.GetSingulationControl(antennaID);
                                rFChannelIndex = Globals.SelectedReader.AntennaRfConfigs[antennaID];

                                // Twelve row slots per antenna. Slot 9 runs continue, which moves
                                // the for loop to the next slot and adds nothing, so each antenna
                                // yields 11 lines; four antennas give 44.
                                for (int j = 0; j < 12; j++)
                                {
                                    TextBlock txtBlk = new TextBlock()
                                    {
                                        Margin = new Thickness(80, 0, 0, 0),
                                        FontFamily = new System.Windows.Media.FontFamily("Arial"),
                                        FontSize = 10,
                                        FontWeight = FontWeights.Normal,
                                    };

                                    switch (j.ToString())
                                    {
                                        case "0":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t{1}", " Antenna Singulation: ", singulationControl.Session.ToString());
                                            break;
                                        case "1":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " State Aware: ", singulationControl.Action.PerformStateAwareSingulationAction.ToString());
                                            break;
                                        case "2":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " Inventory State: ", singulationControl.Action.InventoryState.ToString());
                                            break;
                                        case "3":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " SL FLAG ", singulationControl.Action.SLFlag.ToString());
                                            break;
                                        case "4":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t{1}", " Tag Population Estimate: ", singulationControl.TagPopulation.ToString());
                                            break;
                                        case "5":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " Color Id: ", Globals.SelectedReader.AntennaColorID[antennaID]);
                                            break;
                                        case "6":
                                            // FxReaderAntennas is read at antennaID - 1, so
                                            // antenna 1 maps to element 0.
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t{1}", " Enabled for Reads: ", Globals.SelectedReader.FxReaderAntennas[antennaID - 1].Enabled.ToString());
                                            break;
                                        case "7":
                                            try
                                            {
                                                // The power table value is divided by 100 with
                                                // integer division: 3000 shows as 30 and 2950 as 29.
                                                // If this throws, the catch prints the raw table
                                                // value.
                                                int temp = Globals.SelectedReader.ReaderCapabilities.TransmitPowerLevelValues[rFChannelIndex.TransmitPowerIndex] / 100;
                                                txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " Power (db): ", temp);
                                                break;
                                            }
                                            catch { txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " Power (db): ", Globals.SelectedReader.ReaderCapabilities.TransmitPowerLevelValues[rFChannelIndex.TransmitPowerIndex]); }
                                            break;
                                        case "8":
                                            // HH readers look up antenna 1's RF mode index in
                                            // RfModeTable. Other readers use the entry at the
                                            // antenna's index in the first RF mode table of the
                                            // reader's capabilities.
                                            if (Globals.SelectedReader.ReaderType == READERTYPE.HH)
                                            {
                                                rfid.api.Antennas.AntennaRfConfig antConfig = Globals.SelectedReader.Config.GetAntennaRfConfig(1);
                                                RfMode rFModeEntry = Globals.SelectedReader.RfModeTable.FirstOrDefault(e => e.RFModeTableIndex == antConfig.RfModeTableIndex);
                                                txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " RF Mode: ", rFModeEntry.modeId);
                                            }
                                            else
                                            {
                                                string RF_Mode = string.Empty;
                                                rfid.api.RFModeTable Table_RF = Globals.SelectedReader.ReaderCapabilities.RFModes[0];
                                                RF_Mode = GetRFModeTableEntry(Table_RF[(int)rFChannelIndex.RfModeTableIndex]).ModeIdentifier.ToString();
                                                txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t\t{1}", " RF Mode: ", RF_Mode);

                                            }
                                            break;
                                        case "9":
                                            continue;
                                        case "10":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t\t{1}", " Stop Trigger Type: ", rFChannelIndex.AntennaStopTriggerConfig.StopTriggerType.ToString());
                                            break;
                                        case "11":
                                            txtBlk.Text = "Antenna" + antennaID.ToString() + String.Format("{0}\t{1}", " Antenna Stop Condition Value: ", rFChannelIndex.AntennaStopTriggerConfig.AntennaStopConditionValue);
                                            break;
                                    }
                                    row2List.Add(txtBlk);
                                    flowDoc.Blocks.Add(new Paragraph(new Run(txtBlk.Text)) { FlowDirection = FlowDirection.LeftToRight });


                                }
                            }
                            TextBlock txtBlkReaderTag = new TextBlock()
                            {
                                Margin = new Thickness(80, 0, 0, 0),
                                FontFamily = new System.Windows.Media.FontFamily("Arial"),
                                FontSize = 10,
                                FontWeight = FontWeights.Normal,
                            };
                            // Added once after all the antennas, from the tag storage settings
                            // read before the loop.
                            txtBlkReaderTag.Text = String.Format("{0}\t\t\t{1}", "Max Tag ID length: ", tagSettings.MaxTagIDLength.ToString());
                            row2List.Add(txtBlkReaderTag);
                            flowDoc.Blocks.Add(new Paragraph(new Run(txtBlkReaderTag.Text)) { FlowDirection = FlowDirection.LeftToRight });
                        }

                    }
                    catch
                    {
                    }

                    //Doc3
                    row3List.Add(SeparatorLineTextBlock(separatorLineWidth));
                    // The footer's text is the word page. The pagination loop looks for that word
                    // to swap in the page numbers.
                    TextBlock pageTxtBlk = new TextBlock()
                    {
                        Margin = new Thickness(5, 0, 5, 5),
                        FontFamily = new System.Windows.Media.FontFamily("Arial"),
                        FontSize = 10,
                        FontWeight = FontWeights.Bold,
                        Text = "page",
                        TextAlignment = TextAlignment.Center,
                        Width = separatorLineWidth,
                        HorizontalAlignment = HorizontalAlignment.Center,
                    };
                    row3List.Add(pageTxtBlk);


                    // Measures the height of one 10-point Arial line. That height, rather than
                    // each block's real height, sets the lines per page.
                    FormattedText text = new FormattedText("A", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight,
                        new Typeface("Arial"), 10, System.Windows.Media.Brushes.Black, new NumberSubstitution(), TextFormattingMode.Display);
                    double textHeight = text.Height;
                    // Content height is the page height minus the top and bottom margins and 60
                    // units for heading and footer. A height of 1056 with 1-inch margins gives
                    // 804; with 12-unit lines, that is 67 lines per page.
                    double pageHeight = (fixedDoc.DocumentPaginator.PageSize.Height - ((Top + Bottom) * 96) - 60);
                    int maxNumberOfLines = (int)(pageHeight / textHeight);

                    // Ceiling division. 150 lines at 67 per page gives 2 pages, and since 2 × 67 =
                    // 134 < 150, it becomes 3.
                    int numOfPages = (int)(row2List.Count / maxNumberOfLines);
                    if (numOfPages * maxNumberOfLines < row2List.Count)
                        numOfPages++;

                    StackPanel[] headingStackPanels = new StackPanel[numOfPages];
                    StackPanel[] footerStackPanels = new StackPanel[numOfPages];
                    StackPanel[] contentStackPanels = new StackPanel[numOfPages];
                    StackPanel[] stackPanels = new StackPanel[numOfPages];
                    FixedPage[] fixedPages = new FixedPage[numOfPages];
                    PageContent[] pageContents = new PageContent[numOfPages];
                    for (int i = 0; i < numOfPages; i++)
                    {
                        //add the heading into the stack panel
                        headingStackPanels[i] = new StackPanel();
                        headingStackPanels[i].Height = 30;
                        foreach (TextBlock txtBlk in row1List)
                        {
                            // Each page gets new TextBlocks copied field by field, because a WPF
                            // element can have only one parent, so the same block cannot sit on
                            // several pages.
                            TextBlock newTxtBlk = new TextBlock()
                            {
                                Margin = txtBlk.Margin,
                                FontFamily = txtBlk.FontFamily,
                                FontSize = txtBlk.FontSize,
                                FontWeight = txtBlk.FontWeight,
                                Text = txtBlk.Text,
                                TextAlignment = txtBlk.TextAlignment,
                                Width = txtBlk.Width,
                                HorizontalAlignment = txtBlk.HorizontalAlignment
                            };
                            // Pages after the first get (continued) appended to the title.
                            if (i > 0)
                                newTxtBlk.Text += " (continued)";
                            headingStackPanels[i].Children.Add(newTxtBlk);

                        }

                        //add the footer into each stack panel
                        footerStackPanels[i] = new StackPanel();
                        footerStackPanels[i].Height = 30;
                        foreach (TextBlock txtBlk in row3List)
                        {
                            TextBlock newTxtBlk = new TextBlock()
                            {
                                Margin = txtBlk.Margin,
                                FontFamily = txtBlk.FontFamily,
                                FontSize = txtBlk.FontSize,
                                FontWeight = txtBlk.FontWeight,
                                TextAlignment = txtBlk.TextAlignment,
                                Width = txtBlk.Width,
                                HorizontalAlignment = txtBlk.HorizontalAlignment
                            };
                            // The separator line lives in the block's inlines rather than its
                            // Text, so the inlines are carried over into the new block.
                            for (int j = 0; j < txtBlk.Inlines.Count; j++)
                            {
                                newTxtBlk.Inlines.Add(txtBlk.Inlines.ElementAt(j));
                            }
                            // Setting Text replaces the placeholder with the page numbers, such as
                            // Page 2 of 3.
                            if (txtBlk.Text.Contains("page"))
                            {
                                newTxtBlk.Text = "Page " + (i + 1).ToString() + " of " + numOfPages.ToString();
                                newTxtBlk.Width = separatorLineWidth;
                                newTxtBlk.HorizontalAlignment = HorizontalAlignment.Center;
                            }
                            footerStackPanels[i].Children.Add(newTxtBlk);
                        }

                        //add the contents in to a stack panel
                        contentStackPanels[i] = new StackPanel();
                        int count = 0;
                        foreach (TextBlock txtBlk in row2List.Skip(i * maxNumberOfLines))
                        {
                            TextBlock newTxtBlk = new TextBlock()
                            {
                                Margin = txtBlk.Margin,
                                FontFamily = txtBlk.FontFamily,
                                FontSize = txtBlk.FontSize,
                                FontWeight = txtBlk.FontWeight,
                                TextAlignment = txtBlk.TextAlignment,
                                Width = txtBlk.Width,
                                HorizontalAlignment = txtBlk.HorizontalAlignment
                            };
                            for (int j = 0; j < txtBlk.Inlines.Count; j++)
                            {
                                newTxtBlk.Inlines.Add(txtBlk.Inlines.ElementAt(j));
                            }
                            contentStackPanels[i].Children.Add(newTxtBlk);
                            count++;

                            if (count > maxNumberOfLines - 1)
                                break;
                        }
                        contentStackPanels[i].Height = pageHeight;


                        stackPanels[i] = new StackPanel();
                        // The page's stack fills the printable height minus the top and bottom
                        // margins in 1/96-inch units.
                        stackPanels[i].Height = printableAreaHeight - ((Top + Bottom) * 96);
                        stackPanels[i].Children.Add(headingStackPanels[i]);
                        stackPanels[i].Children.Add(contentStackPanels[i]);
                        stackPanels[i].Children.Add(footerStackPanels[i]);



                        fixedPages[i] = new FixedPage();
                        fixedPages[i].Width = printableAreaWidth;
                        fixedPages[i].Height = printableAreaHeight;
                        // The margins are applied here, converted from inches by multiplying by
                        // 96.
                        fixedPages[i].Margin = new Thickness((Left * 96), (Top * 96), (Right * 96), (Bottom * 96));
                        fixedPages[i].Children.Add(stackPanels[i]);

                        // PageContent takes its FixedPage through IAddChild.AddChild.
                        pageContents[i] = new PageContent();
                        (pageContents[i] as IAddChild).AddChild(fixedPages[i]);
                        fixedDoc.Pages.Add(pageContents[i]);
                    }
                }
                catch (Exception ex)
                {
                    // On failure the document is still returned, holding any pages added so far.
                    IsPrintSuccess = false;
                    PrintStatusMessage = "Failed to save print parameters file.";
                    RaisePropertyChanged("PrintStatusMessage");
                    RaisePropertyChanged("IsPrintSuccess");
                }

                return fixedDoc;
            }
        }

        private RFModeTableEntry GetRFModeTableEntry(rfid.api.RFModeTableEntry rFModeTableEntry)
        {
            // Copies an API RF mode entry field by field into the application's RFModeTableEntry
            // model.
            RFModeTableEntry entry = new RFModeTableEntry()
            {
                ModeIdentifier = rFModeTableEntry.ModeIdentifier,
                BdrValue = rFModeTableEntry.BdrValue,
                Modulation = rFModeTableEntry.Modulation,
                PieValue = rFModeTableEntry.PieValue,
                MinTariValue = rFModeTableEntry.MinTariValue,
                MaxTariValue = rFModeTableEntry.MaxTariValue,
                StepTariValue = rFModeTableEntry.StepTariValue,
                SpectralMaskIndicator = rFModeTableEntry.SpectralMaskIndicator,
                ForwardLinkModulationType = rFModeTableEntry.ForwardLinkModulationType,
                EPCHAGTCConformance = rFModeTableEntry.EPCHAGTCConformance,
            };

            return entry;
        }

        public FixedDocument ReaderParametersReport
        {
            get
            {
                // Each read renders the report anew, so every binding refresh rebuilds both
                // documents and replaces flowDoc.
                return RenderReaderParametersReport();
            }
        }

        private void SavePrintParametersAction(object commandParameter)
        {
            try
            {
                //create Save File dialog
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                //Set file types
                saveFileDialog.Filter = "Reader Parameters file (*.rtf)|*.rtf";
                // The default name tests are separate ifs, so when a model string matches more
                // than one of them, the last match sets the name.
                saveFileDialog.InitialDirectory = ReportDir;

                //Set default file name
                if (Globals.SelectedReader.Model.ToString().Contains("7500"))
                {
                    saveFileDialog.FileName = "Reader Parameters File_FX7500_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }

                if (Globals.SelectedReader.Model.ToString().Contains("9600"))
                {
                    saveFileDialog.FileName = "Reader Parameters File_FX9600_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }

                if (Globals.SelectedReader.Model.ToString().Contains("9500"))
                {
                    saveFileDialog.FileName = "Reader Parameters_FX9500_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }

                if (Globals.SelectedReader.Model.ToString().Contains("RE"))
                {
                    saveFileDialog.FileName = "Reader Parameters_RE40_Untitled1_" + System.DateTime.Now.ToString("yyyy.MM.dd");
                }

                //Save Reader Parameters File
                string filePath = string.Empty;
                if (saveFileDialog.ShowDialog() == true)
                {
                    // Any extension the user typed is kept. Only a name with no extension gets
                    // .rtf appended.
                    if (System.IO.Path.HasExtension(saveFileDialog.FileName))
                    {
                        filePath = saveFileDialog.FileName;
                    }
                    else
                    {
                        filePath = saveFileDialog.FileName + ".rtf";
                    }
                }

                //selected document is of type flow document
                TextRange textRange = new TextRange(flowDoc.ContentStart, flowDoc.ContentEnd);

                using (MemoryStream buffer = new MemoryStream())
                {
                    // A cancelled dialog leaves filePath empty, so nothing is written and no
                    // status changes.
                    if (!String.IsNullOrEmpty(filePath) && buffer != null)
                    {
                        // Writes the whole flow document as RTF into memory and then to the file.
                        // This is the document from the most recent render.
                        textRange.Save(buffer, DataFormats.Rtf);
                        buffer.Seek(0, SeekOrigin.Begin);
                        File.WriteAllBytes(filePath, buffer.ToArray());
                        IsPrintSuccess = true;
                        PrintStatusMessage = "Saved Print Parameters File. ";
                        RaisePropertyChanged("IsPrintSuccess");
                        RaisePropertyChanged("PrintStatusMessage");
                        // Attaches the clear handler and starts the timer, so the saved message
                        // disappears five seconds later.
                        savePrintParametersStatusMessageTimer.Tick += savePrintParametersStatusMessageTimer_Tick;
                        savePrintParametersStatusMessageTimer.Start();

                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void PrintPrintParametersAction(object commandParameter)
        {
            try
            {
                ((PrintParametersReport)_parent).documentViewer.Print();
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// get manufacturing date from serial number
        /// </summary>
        /// <param name="serialNumber">serial number</param>
        /// <returns>manufacturing date</returns>
        private string GetManufacturingDate(string serialNumber)
        {
            try
            {
                // Any ASCII letter in the serial number, or fewer than five characters, gives a
                // placeholder instead of a date.
                if (!string.IsNullOrEmpty(serialNumber) && Regex.IsMatch(serialNumber, @"[a-zA-Z]"))
                    return "   -";
                if (string.IsNullOrEmpty(serialNumber) || serialNumber.Length < 5)
                    return "   -";
                // The first two digits are the year after 2000, and the next three are the day of
                // that year.
                int year = Convert.ToInt32(serialNumber.Substring(0, 2));
                int days = Convert.ToInt32(serialNumber.Substring(2, 3));
                // Day 1 is January 1. Serial 21045... gives 2021 plus 44 days, the 45th day of
                // that year. Day 000 falls on the last day of the year before. Non-digit
                // characters make Convert throw, and the catch returns the placeholder.
                DateTime mfgDate = new DateTime(year + 2000, 1, 1).AddDays(days - 1);
                return mfgDate.ToString("yyyy-MM-dd");
            }
            catch (Exception ex)
            {
                return "    -";
            }
        }

        private void CreateConfigFile()
        {
            if (Globals.SelectedReader != null && Globals.SelectedReader.Config != null)
            {
                //readerreport
                string timeStamp = System.DateTime.Now.ToString("yyyyMMdd_hhmmss");
                // Timestamp uses hh, the 12-hour clock. The file name is the host name plus the
                // timestamp, in the process's current directory.
                string readerInfo = System.Environment.CurrentDirectory + "/" + Globals.SelectedReader.discoverHostName + "-" + timeStamp; //current reader info
                System.IO.File.Create(readerInfo + ".txt");
            }
        }

        #endregion

    }

    /// <summary>
    /// Binds only the types SaveToFile and PrintToFile write into a configuration file (a
    /// ReaderSettings and its members); any other type in the file stops the load.
    /// </summary>
    sealed class ReaderSettingsBinder : SerializationBinder
    {
        /// <summary>
        /// Exact types accepted during deserialization: the settings classes, the enums they hold
        /// and the generic collections they use. EqualityComparer&lt;int&gt;.Default.GetType() adds
        /// the runtime comparer type, which a serialized Dictionary&lt;int, ...&gt; records
        /// alongside its entries.
        /// </summary>
        private static readonly Type[] AllowedTypes =
        {
            typeof(ReaderSettings), typeof(AntennaAdvancedSetting), typeof(AntennaGeneralSetting), typeof(GPOTrigger),
            typeof(FxReader.FxTriggerInfo), typeof(SerializableFxConnect), typeof(SerializableSerialPortConfig),
            typeof(SerializableBluetoothInfo), typeof(SerializableWirelessConfiguredParams), typeof(LicenseInformation),
            typeof(rfid.api.SESSION), typeof(rfid.api.INVENTORY_STATE), typeof(rfid.api.SL_FLAG), typeof(rfid.api.ANTENNA_STOP_TRIGGER_TYPE),
            typeof(Dictionary<int, AntennaAdvancedSetting>), typeof(KeyValuePair<int, AntennaAdvancedSetting>),
            typeof(Dictionary<int, AntennaGeneralSetting>), typeof(KeyValuePair<int, AntennaGeneralSetting>),
            typeof(List<GPOTrigger>), typeof(List<ushort>), typeof(List<int>), EqualityComparer<int>.Default.GetType()
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Keeps only the simple assembly name, so version, culture and key in the file's
            // assembly name do not affect matching.
            string simpleName = new System.Reflection.AssemblyName(assemblyName).Name;
            // Looks for an allowed type whose assembly has that simple name, then resolves the
            // type name inside that assembly. A type resolved from an allowed assembly is still
            // refused unless it is itself in the list.
            System.Reflection.Assembly assembly = AllowedTypes.Select(t => t.Assembly).FirstOrDefault(a => a.GetName().Name == simpleName);
            Type type = assembly == null ? null : assembly.GetType(typeName);
            if (type == null || !AllowedTypes.Contains(type))
                throw new SerializationException("Type " + typeName + " is not allowed in a configuration file");
            return type;
        }
    }

}
