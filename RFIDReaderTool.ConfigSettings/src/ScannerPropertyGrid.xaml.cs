/*
 * Drives a WPF control that works as a page-by-page configuration editor for a reader's built-in
 * scanner. Named grids act as pages and are shown or collapsed by each button handler. Offline,
 * the user picks an RFID mode and a plug-in model, then edits, saves, opens, prints, e-mails or
 * imports configuration files through ScannerConfigManager. Online, LoadOnlineConfig and
 * ShowOnlineGrid bind the grid to the connected scanner, and each parameter edit raised by the
 * view model is written back to the reader as a single attribute. Every model load replaces
 * propViewModel with a new instance and rebinds DataContext, so InitConfigData must run first to
 * build the plug-in list that later loads index into.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Interface;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.ConfigSettings.Models;
using RFIDReaderTool.ConfigSettings.SDFView;
using RFIDReaderTool.ConfigSettings.ViewModels;
using DataFormattingLib;
using Window = System.Windows.Window;
using MessageBox = RFIDReaderTool.Controls.MessageBoxDialog;
using Scanner = RFIDReaderTool.ConfigSettings.Models.Scanner;

namespace RFIDReaderTool.ConfigSettings
{
	/// <summary>
	/// Interaction logic for ScannerPropertyGrid.xaml
	/// </summary>
	public partial class ScannerPropertyGrid : UserControl
	{
		/// <summary>
		/// True only after LoadOnlineConfig or ShowOnlineGrid finds the scanner settings group; the
		/// offline entry points reset it to false. PropViewModel_OnScannerParameterChanged writes
		/// to the reader only while it is true, and BtnBack_Click raises CloseScannerPropGrid when
		/// it is set.
		/// </summary>
		public bool OnlineFlowMode { get; set; }
		/// <summary>
		/// Reader whose Scanner receives attribute writes; it is assigned only by LoadOnlineConfig,
		/// and writers return early with an error or false when it or its Scanner is null.
		/// </summary>
		public IReader CurrentReader { get; set; }
		/// <summary>
		/// Placeholder until InitConfigData replaces it with the view model's scanner. Save, report
		/// and dialog calls pass it by ref, so those calls can replace the object this field holds.
		/// </summary>
		private Scanner objScanner = new Scanner("", "RFD8500", null);
		/// <summary>
		/// Static, so one switch gates per-edit writes to the reader for every instance of this
		/// control.
		/// </summary>
		public static bool LoadOnlineSettingsToScanner { get; set; } = true;
		public delegate void UpdateScannerSettingsGrid(List<KeyValuePair<int, RSMAttribute>> attributeList, int status);
		/// <summary>
		/// Raised by GetOnlineScannerSettings without a null check, so a handler must be attached
		/// before that method is called.
		/// </summary>
		public event UpdateScannerSettingsGrid OnUpdateScannerSettingsGrid;

		public Scanner ObjScanner
		{
			get { return objScanner; }
			set { objScanner = value; }
		}

		/// <summary>
		/// Shared settings passed to every save, load and report call; InitConfigData fills its
		/// lists from ScannerConfigManager.
		/// </summary>
		public ScannerParams ScnParams { get; set; } = new ScannerParams();
		private DataFormatting sdf = new DataFormatting();
		// ADF list variables
		private List<ADFKeyCode> prefixCodeLst = new List<ADFKeyCode>();
		private List<ADFKeyCode> suffix1CodeLst = new List<ADFKeyCode>();
		private List<ADFKeyCode> suffix2CodeLst = new List<ADFKeyCode>();

		/// <summary>
		/// Compared with MainGroupDesc to find the group that the online flow opens on.
		/// </summary>
		private const string ScannerSettingsGroup = "SCAN";
		/// <summary>
		/// Set to propViewModel.ScannerObj once an online load succeeds; SaveConfigParamList reads
		/// it by ref to build the attribute list it sends to the reader.
		/// </summary>
		public Scanner OnlineScannerObject;

		/// <summary>
		/// Replaced with a new instance on each model load, so event handlers attached to an older
		/// instance stay on that older instance.
		/// </summary>
		private PropertyGridViewModel propViewModel;
		/// <summary>
		/// Taken by index from the view model's plug-in list before the view model is replaced,
		/// because the index refers to the old list.
		/// </summary>
		private PlugInFile selectedPlginFile;

		/// <summary>
		/// A saved file whose plug-in name starts with this value is matched to the first plug-in
		/// whose DetailModel starts with the prefix below, rather than by exact name.
		/// </summary>
		private const string ADF_PLUG_IN_NAME = "RFD40-PREMIUM-PLUS-ADF";
		private const string PREMIUM_PLUS_PLUGIN_PREFIX = "RFD40-PREMIUM-PLUS";


		/// <summary>
		/// Created once, the first time the control becomes visible, and reused on later visibility
		/// changes.
		/// </summary>
		private RichTextBox helpDialog;

		/// <summary>
		/// SetAllAttributes returns this value on success; the code treats any other value as
		/// failure.
		/// </summary>
		private const int STATUS_SUCCESS = 0;
		private const int STATUS_FALSE = 1;

		/// <summary>
		/// InitConfigData must run before OpenCommandLineFile, because OpenConfigFile looks up
		/// plug-ins in propViewModel.PlugInFileList.
		/// </summary>
		public ScannerPropertyGrid()
		{
			InitializeComponent();
			InitConfigData();
			OpenCommandLineFile();
		}

		/// <summary>
		/// Builds the initial state: defaults in ScnParams, a fresh view model holding every
		/// plug-in, the scanner taken from that view model, and the first page shown.
		/// </summary>
		public void InitConfigData()
		{
			// Static flag shared by all ScannerParams; offline entry points set it to this value
			// and LoadOnlineConfig sets it to an empty string.
			ScannerParams.ValueChangedFlag = "^";
			this.ScnParams.Version = "1.0";
			this.ScnParams.AppVersion = "5.3.7.0";
			this.ScnParams.RsmAttributeBatchSize = "5";
			// A temporary object receives the stored configuration, and only the fields copied
			// below move into ScnParams; the version fields set above are kept.
			ScannerParams objParamsConfig = new ScannerParams();
			ScannerConfigManager.InitConfigParams(ref objParamsConfig);
			this.ScnParams.ExceptionList = objParamsConfig.ExceptionList;
			this.ScnParams.RsmAttribIncludesList = objParamsConfig.RsmAttribIncludesList;
			this.ScnParams.ExtendedAttribList = objParamsConfig.ExtendedAttribList;
			this.ScnParams.RsmSkipAttribsList = objParamsConfig.RsmSkipAttribsList;
			this.ScnParams.DefaultSynapseBuffer = objParamsConfig.DefaultSynapseBuffer;
			this.ScnParams.DefaultADFBuffer = objParamsConfig.DefaultADFBuffer;
			this.ScnParams.OutputReportFolder = objParamsConfig.OutputReportFolder;
			this.ScnParams.OnlyChangedParams = objParamsConfig.OnlyChangedParams;
			this.ScnParams.IncludeBarcodeReportCaptions = objParamsConfig.IncludeBarcodeReportCaptions;
			// Need this to be used for config generation
			this.ScnParams.ConfigOptionsDictionary = GlobalEnums.DefaultConfigOptionsDictionary;
			// MainGroups is assigned an empty collection before LoadData so that loading starts
			// from no groups.
			propViewModel = PropertyGridViewModel.GetNewPropertyGridViewModel();
			propViewModel.MainGroups = new ObservableCollection<MainGroup>();

			//Load model files
			propViewModel.LoadData();
			// Create plug-in list
			propViewModel.LoadPlugInSettings(objParamsConfig, false);

			//Copy the config name and the version from the plugin
			propViewModel.ScannerObj.ConfigName = propViewModel.ScannerObj.PlugIn.ConfigName;
			propViewModel.ScannerObj.ConfigFileVersion = propViewModel.ScannerObj.PlugIn.ConfigVersion;
			// Clears Notes on the object held before the swap two lines down, which at
			// construction is the placeholder scanner.
			this.ObjScanner.Notes = "";
			this.OnlineFlowMode = false;
			// After this block only grdMainConfig0 and grdPlugin are visible; grdPlugin is
			// collapsed first and shown again at the end.
			grdStart.Visibility = Visibility.Collapsed;
			grdRFID.Visibility = Visibility.Collapsed;
			grdPlugin.Visibility = Visibility.Collapsed;
			grdMainConfig.Visibility = Visibility.Collapsed;
			grdConfigStart.Visibility = Visibility.Collapsed;
			grdNameNotes.Visibility = Visibility.Collapsed;
			grdSections.Visibility = Visibility.Collapsed;
			grdLoadPrint.Visibility = Visibility.Collapsed;
			grdMainConfig0.Visibility = Visibility.Visible;
			grdADF.Visibility = Visibility.Collapsed;
			grdPlugin.Visibility = Visibility.Visible;
			ObjScanner = propViewModel.ScannerObj;
			this.DataContext = propViewModel;
			// The SDF control is set to offline before its controls are initialized, so it
			// initializes in offline mode.
			ctrlOfflineSDF.OnlineFlowMode = false;
			ctrlOfflineSDF.Visibility = Visibility.Visible;
			ctrlOfflineSDF.InitDataFormattingUICtrls();
		}

		/// <summary>
		/// Update Data Formatting control based on loaded configuration file
		/// </summary>
		private void UpdateDataFormattingUICtrls()
		{
			ctrlOfflineSDF.UpdateDataFormattingUICtrls();
		}

		/// <summary>
		/// Loads the first plug-in whose DetailModel equals the name exactly; with no match the
		/// method does nothing and shows no message.
		/// </summary>
		public void LoadScannerConfig(string plugInName)
		{
			PlugInFile plugInFile = propViewModel.PlugInFileList.Where(x => x.DetailModel == plugInName).FirstOrDefault();
			if (plugInFile != null)
			{
				// LoadConfigData already refreshes the data formatting controls; the call at the
				// end repeats it after the page switch.
				LoadConfigData(plugInFile.AbsolutePath, plugInFile.FileIndex);
				grdStart.Visibility = Visibility.Collapsed;
				grdRFID.Visibility = Visibility.Collapsed;
				grdPlugin.Visibility = Visibility.Collapsed;
				grdMainConfig.Visibility = Visibility.Visible;
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdNameNotes.Visibility = Visibility.Collapsed;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdSections.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Collapsed;
				UpdateDataFormattingUICtrls();
			}
		}

		/// <summary>
		/// Returns true only when a reader scanner exists, the parameter list builds, and the
		/// reader reports STATUS_SUCCESS for the batch write.
		/// </summary>
		public bool SaveOnlineConfigParamList()
		{
			if (this.CurrentReader == null || this.CurrentReader.Scanner == null)
				return false;
			List<KeyValuePair<int, RSMAttribute>> attributeList = new List<KeyValuePair<int, RSMAttribute>>();
			if (ScannerConfigManager.SaveConfigParamList(ref attributeList, ref OnlineScannerObject, ScnParams))
			{
				int status = this.CurrentReader.Scanner.SetAllAttributes(attributeList);
				if (status == STATUS_SUCCESS)
					return true;
				else
					return false;
			}
			return false;
		}

		/// <summary>
		/// If the application is started with a configuration file as command line argument,
		/// the file is opened here.
		/// </summary>
		private void OpenCommandLineFile()
		{
			// args[0] is the program path, so the file is expected as the first real argument.
			if (ScannerConfigManager.IsConfigParamSpecified())
			{
				string[] args = System.Environment.GetCommandLineArgs();
				// The check is case-insensitive and ignores surrounding spaces, so " A.RFDCFG "
				// passes; OpenConfigFile's result is ignored here.
				if (args.Length > 1 && (args[1].Trim().ToLower().EndsWith(".rfdcfg")))
				{
					OpenConfigFile(args[1]);
				}
			}
		}

		/// <summary>
		/// Rebuilds the view model for one plug-in file while keeping the RFID-only choice, then
		/// rebinds the UI and refreshes data formatting.
		/// </summary>
		private void LoadConfigData(string plugInFileName, int modelFileIndex)
		{
			// Reset on every load; BtnPrintBarcodeReport_OnClick sets it again from the SDF layout
			// before generating a report.
			ScnParams.EnableSDFFormatting = false;
			// modelFileIndex must be a valid position in the current list; an out-of-range value
			// throws before any state changes.
			selectedPlginFile = propViewModel.PlugInFileList[modelFileIndex];
			// Read before the view model is replaced, so the mode chosen in BtnRfidMode_Click
			// carries into the new instance.
			bool rfidSettingsOnly = propViewModel.RFIDSettingsOnly;
			propViewModel = PropertyGridViewModel.GetNewPropertyGridViewModel();
			propViewModel.MainGroups = new ObservableCollection<MainGroup>();
			propViewModel.SelectedScannerModel = selectedPlginFile.ModelDesc;
			propViewModel.RFIDSettingsOnly = rfidSettingsOnly;

			//Load model file
			propViewModel.LoadData(plugInFileName);

			//Create plug-in list
			propViewModel.LoadPlugInSettings(ScnParams, false);

			//Copy the config name and the version from the plugin
			propViewModel.ScannerObj.ConfigName = propViewModel.ScannerObj.PlugIn.ConfigName;
			propViewModel.ScannerObj.ConfigFileVersion = propViewModel.ScannerObj.PlugIn.ConfigVersion;

			// Clears Notes on the outgoing scanner object before ObjScanner is replaced.
			this.ObjScanner.Notes = "";
			ObjScanner = propViewModel.ScannerObj;
			ScnParams.RFIDSettingsOnly = rfidSettingsOnly;

			// PictureFile must be an absolute URI string, otherwise the Uri constructor throws.
			propViewModel.ScannerImage = new BitmapImage(new Uri(propViewModel.ScannerObj.PlugIn.PictureFile));
			this.DataContext = propViewModel;
			UpdateDataFormattingUICtrls();
		}

		/// <summary>
		/// Selects every main group described as ScannerSettingsGroup and deselects the rest. If
		/// any match, it shows the sections and ADF pages and makes that group current; otherwise
		/// it hides grdMainConfig. Returns whether a match was found.
		/// </summary>
		private bool SelectScannerSettings()
		{
			bool scannerGroupFound = false;

			for (int j = 0; j < propViewModel.MainGroups.Count; j++)
			{
				if (propViewModel.MainGroups[j].MainGroupDesc == ScannerSettingsGroup)
				{
					propViewModel.MainGroups[j].IsSelected = true;
					scannerGroupFound = true;
				}
				else
				{
					propViewModel.MainGroups[j].IsSelected = false;
				}
			}

			if (scannerGroupFound)
			{
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdNameNotes.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
				grdSections.Visibility = Visibility.Visible;
				propViewModel.CurrentGroup = ScannerSettingsGroup;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Visible;
			}
			else
			{
				// Hidden keeps the grid's layout space, unlike Collapsed.
				grdMainConfig.Visibility = Visibility.Hidden;
			}
			return scannerGroupFound;
		}

		/// <summary>
		/// Exact, case-sensitive comparison; when several groups share the text, all of them are
		/// selected.
		/// </summary>
		private void SetGroupSelection(string currentGroup)
		{
			for (int j = 0; j < propViewModel.MainGroups.Count; j++)
			{
				if (currentGroup == propViewModel.MainGroups[j].MainGroupDesc)
					propViewModel.MainGroups[j].IsSelected = true;
				else
					propViewModel.MainGroups[j].IsSelected = false;
			}
		}

		/// <summary>
		/// Raised with null sender and args; in online mode BtnBack_Click can raise it twice in one
		/// click.
		/// </summary>
		public event EventHandler CloseScannerPropGrid;

		private void BtnMainGroup_Click(object sender, RoutedEventArgs e)
		{
			// The button's text is the group key, so it must equal a MainGroupDesc and the
			// literals compared below.
			string currentGroup = ((ToggleButton)sender).Content.ToString();
			SetGroupSelection(currentGroup);
			if (currentGroup == "NAME NOTES")
			{
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdNameNotes.Visibility = Visibility.Visible;
				grdSections.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Collapsed;
			}
			else if (currentGroup == "MODIFY DATA")
			{
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Visible;
				grdSections.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
			}
			else if (currentGroup == "LOAD AND PRINT")
			{
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdNameNotes.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Visible;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdSections.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Collapsed;
			}
			else
			{
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdNameNotes.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
				grdSections.Visibility = Visibility.Visible;
				propViewModel.CurrentGroup = currentGroup;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Hides the start and config pages and selects the first main group; an empty group list
		/// skips the selection.
		/// </summary>
		private void BtnCreateConfig_Click(object sender, RoutedEventArgs e)
		{
			grdStart.Visibility = Visibility.Collapsed;
			grdConfigStart.Visibility = Visibility.Collapsed;
			grdNameNotes.Visibility = Visibility.Collapsed;
			grdSections.Visibility = Visibility.Collapsed;
			grdLoadPrint.Visibility = Visibility.Collapsed;
			grdMainConfig0.Visibility = Visibility.Collapsed;
			grdADF.Visibility = Visibility.Collapsed;
			if (propViewModel.MainGroups.Count > 0)
				propViewModel.MainGroups[0].IsSelected = true;
		}

		/// <summary>
		/// Clears the groups, then goes back by one step according to the visible page. From the
		/// plug-in list it returns to the start page and raises CloseScannerPropGrid; from the RFID
		/// mode page it only resets the image and raises it; from any other page it returns to the
		/// plug-in list. Online mode always raises the close event.
		/// </summary>
		private void BtnBack_Click(object sender, RoutedEventArgs e)
		{
			if (propViewModel != null)
			{
				if (propViewModel.MainGroups != null)
					propViewModel.MainGroups.Clear();
			}
			if (grdPlugin.Visibility == Visibility.Visible)
			{
				grdRFID.Visibility = Visibility.Collapsed;
				grdPlugin.Visibility = Visibility.Visible;
				grdMainConfig0.Visibility = Visibility.Visible;
				grdStart.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Collapsed;
				offCon.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/RFD40.png", UriKind.RelativeOrAbsolute));
				CloseScannerPropGrid?.Invoke(null, null);
			}
			else if (grdRFID.Visibility == Visibility.Visible)
			{
				offCon.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/RFD40.png", UriKind.RelativeOrAbsolute));
				CloseScannerPropGrid?.Invoke(null, null);
			}
			else
			{
				grdRFID.Visibility = Visibility.Collapsed;
				grdMainConfig0.Visibility = Visibility.Visible;
				grdPlugin.Visibility = Visibility.Visible;
				grdADF.Visibility = Visibility.Collapsed;
				grdStart.Visibility = Visibility.Collapsed;
			}
			if (OnlineFlowMode)
			{
				grdPlugin.Visibility = Visibility.Collapsed;
				CloseScannerPropGrid?.Invoke(null, null);
			}
			grdMainConfig.Visibility = Visibility.Collapsed;
			grdConfigStart.Visibility = Visibility.Collapsed;
			grdNameNotes.Visibility = Visibility.Collapsed;
			grdSections.Visibility = Visibility.Collapsed;
			grdLoadPrint.Visibility = Visibility.Collapsed;
			grdADF.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The default name is ConfigName, or a fixed prefix when ConfigName is empty, followed by
		/// the plug-in family and a timestamp. Since hh is the 12-hour clock with no AM/PM marker,
		/// 2:05:09.123 PM gives a time part of "02_05_09_123".
		/// </summary>
		private void BtnSaveConfig_Click(object sender, RoutedEventArgs e)
		{
			DateTime now = DateTime.Now;
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.Filter = "123RFID configuration files (*.rfdcfg)|*.rfdcfg";
			if (string.IsNullOrEmpty(ObjScanner.ConfigName))
				dlg.FileName = "123RFID_Config_File_" + ObjScanner.PlugIn.Family + "_" + now.ToString("MM_dd_yy_hh_mm_ss_fff") +
				               ".rfdcfg";
			else
				dlg.FileName = ObjScanner.ConfigName + "_" + ObjScanner.PlugIn.Family + "_" + now.ToString("MM_dd_yy_hh_mm_ss_fff") +
				               ".rfdcfg";
			// Show save file dialog box
			bool? result = dlg.ShowDialog();

			// Process save file dialog box results 
			if (result == true)
			{
				// objScanner is passed by ref, so SaveConfig can replace the object this field
				// holds.
				if (!ScannerConfigManager.SaveConfig(dlg.FileName, ref objScanner, ScnParams))
				{
					ShowErrorMessage("Error saving configuration file.");
				}
			}
		}

		/// <summary>
		/// Caption and image come from the txtCaption and Pic elements inside the button's
		/// StackPanel. The caption "RFID with Scanner" binds the full plug-in list, and any other
		/// caption binds the RFID-only list.
		/// </summary>
		private void BtnRfidMode_Click(object sender, RoutedEventArgs e)
		{
			string caption = ((TextBlock)((StackPanel)((Button)sender).Content).FindName("txtCaption")).Text;
			ImageSource source = ((Image)((StackPanel)((Button)sender).Content).FindName("Pic")).Source;
			offCon.Source = source;
			offConText.Text = caption;
			if (caption == "RFID with Scanner")
			{
				propViewModel.RFIDSettingsOnly = false;
				lstPlugins.ItemsSource = propViewModel.PlugInFileList;
			}
			else
			{
				propViewModel.RFIDSettingsOnly = true;
				lstPlugins.ItemsSource = propViewModel.RFIDPlugInFileList;
			}
			grdStart.Visibility = Visibility.Collapsed;
			grdRFID.Visibility = Visibility.Collapsed;
			grdMainConfig0.Visibility = Visibility.Collapsed;
			grdPlugin.Visibility = Visibility.Visible;
			grdConfigStart.Visibility = Visibility.Collapsed;
			grdNameNotes.Visibility = Visibility.Collapsed;
			grdSections.Visibility = Visibility.Collapsed;
			grdLoadPrint.Visibility = Visibility.Collapsed;
			grdADF.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The model file path and list index come from hidden TextBlocks in the clicked button;
		/// int.Parse throws if the index text is not a number. Pages switch before the model loads.
		/// </summary>
		private void BtnSelectModel_Click(object sender, RoutedEventArgs e)
		{
			ScannerParams.ValueChangedFlag = "^";
			OnlineFlowMode = false;
			string modelFile = ((TextBlock)((StackPanel)((Button)sender).Content).FindName("txtModelFile")).Text;
			int modelIndex =
				int.Parse(((TextBlock)((StackPanel)((Button)sender).Content).FindName("txtModelFileIndex")).Text);
			grdStart.Visibility = Visibility.Collapsed;
			grdRFID.Visibility = Visibility.Collapsed;
			grdPlugin.Visibility = Visibility.Collapsed;
			grdMainConfig.Visibility = Visibility.Visible;
			grdConfigStart.Visibility = Visibility.Collapsed;
			grdNameNotes.Visibility = Visibility.Visible;
			grdMainConfig0.Visibility = Visibility.Collapsed;
			grdSections.Visibility = Visibility.Collapsed;
			grdLoadPrint.Visibility = Visibility.Collapsed;
			grdADF.Visibility = Visibility.Collapsed;
			LoadConfigData(modelFile, modelIndex);
		}

		/// <summary>
		/// Starts the offline flow by showing only the RFID mode page.
		/// </summary>
		private void BtnOfflineConfig_Click(object sender, RoutedEventArgs e)
		{
			OnlineFlowMode = false;
			ScannerParams.ValueChangedFlag = "^";
			grdStart.Visibility = Visibility.Collapsed;
			grdRFID.Visibility = Visibility.Visible;
			grdPlugin.Visibility = Visibility.Collapsed;
			grdMainConfig0.Visibility = Visibility.Collapsed;
			grdMainConfig.Visibility = Visibility.Collapsed;
			grdConfigStart.Visibility = Visibility.Collapsed;
			grdNameNotes.Visibility = Visibility.Collapsed;
			grdSections.Visibility = Visibility.Collapsed;
			grdLoadPrint.Visibility = Visibility.Collapsed;
			grdADF.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// An empty file name means the report failed; otherwise the file opens with its default
		/// shell application.
		/// </summary>
		private void BtnPrintSummaryReport_OnClick(object sender, RoutedEventArgs e)
		{
			string fileName = "";
			ScannerConfigManager.GenerateParameterReport(ref objScanner, ScnParams, out fileName);
			if (String.IsNullOrEmpty(fileName))
			{
				ShowErrorMessage("Error generating report");
			}
			else
			{
				System.Diagnostics.Process.Start(fileName);
			}
		}

		private void BtnPrintBarcodeReport_OnClick(object sender, RoutedEventArgs e)
		{
			string fileName = "";
			// FixedLength turns SDF formatting off for the report; every other layout turns it on.
			if (SDFConfigOfflineUserControl.sdfLayout == SDFConfigOfflineUserControl.SDFLayout.FixedLength)
			{
				ScnParams.EnableSDFFormatting = false;
			}
			else
			{
				ScnParams.EnableSDFFormatting = true;
			}
			ScannerConfigManager.GenerateBarcodeReport(ref objScanner, ScnParams, out fileName);
			if (String.IsNullOrEmpty(fileName))
			{
				ShowErrorMessage("Error generating report");
			}
			else
			{
				System.Diagnostics.Process.Start(fileName);
			}
		}

		/// <summary>
		/// Reads the plug-in name stored in the file, picks the matching plug-in, and builds a new
		/// view model from it. LoadConfig then applies the saved values onto that scanner. Only
		/// when this succeeds is the UI rebound and the name/notes page shown. Returns true only on
		/// full success; each failure shows a message.
		/// </summary>
		private bool OpenConfigFile(string fileName)
		{
			bool success = false;
			string pluginName = "";
			string configVersion = "";
			// Overwritten by FirstOrDefault below, so it may become null.
			PlugInFile plugInFile = new PlugInFile();
			ScannerParams.ValueChangedFlag = "^";
			OnlineFlowMode = false;

			if (!ScannerConfigManager.GetPlugInName(fileName, out pluginName, out configVersion))
			{
				ShowErrorMessage("Error loading reader configuration, no matching plug-in.");
				return success;
			}


			if (pluginName.StartsWith(ADF_PLUG_IN_NAME))
			{
				/*
				 * Note: whenever a new version of the ADF plug-in file is scheduled for distribution,
				 * it is a precursor to distributing new RFID DL dlls containing a new protocol handler
				 * to support new ADF data handling and communications protocol. So, we continue to use
				 * this logic to allow opening a 9033 export file and match it to the original ADF plugin file.
				 * We are going to make sure that the match contain the premium plus prefix 
				 */
				plugInFile = propViewModel.PlugInFileList.Where(x =>
					x.DetailModel.StartsWith(PREMIUM_PLUS_PLUGIN_PREFIX)).FirstOrDefault();
			}
			else
			{
				plugInFile = propViewModel.PlugInFileList.Where(x => x.DetailModel == pluginName).FirstOrDefault();
			}

			// When LoadConfig fails, propViewModel and objScanner already hold the new objects
			// while DataContext still points to the previous view model.
			if (plugInFile != null)
			{
				// The image is built from the matched entry before the view model is replaced.
				ImageSource source = new BitmapImage(new Uri(plugInFile.PictureFile));
				// FileIndex is used as a position in the current list, so it must match the
				// entry's place in that list.
				selectedPlginFile = propViewModel.PlugInFileList[plugInFile.FileIndex];
				propViewModel = PropertyGridViewModel.GetNewPropertyGridViewModel();
				propViewModel.MainGroups = new ObservableCollection<MainGroup>();
				propViewModel.SelectedScannerModel = selectedPlginFile.ModelDesc;
				propViewModel.RFIDSettingsOnly = false;

				//Load model file
				propViewModel.LoadData(plugInFile.AbsolutePath);
				//Create plug-in list
				propViewModel.LoadPlugInSettings(ScnParams, false);

				//Copy the config name and the version from the plugin
				propViewModel.ScannerObj.ConfigName = propViewModel.ScannerObj.PlugIn.ConfigName;
				propViewModel.ScannerObj.ConfigFileVersion = propViewModel.ScannerObj.PlugIn.ConfigVersion;

				// Assigned to the field directly so it can be passed by ref; LoadConfig may
				// replace it, and the result is written back to the view model on success.
				objScanner = propViewModel.ScannerObj;
				// Now the settings are loaded
				if (ScannerConfigManager.LoadConfig(fileName, ref objScanner))
				{
					ScnParams.RFIDSettingsOnly = propViewModel.RFIDSettingsOnly;
					propViewModel.ScannerObj = objScanner;
					propViewModel.ScannerImage = source;
					this.DataContext = propViewModel;
					UpdateDataFormattingUICtrls();
					this.grdStart.Visibility = Visibility.Collapsed;
					this.grdRFID.Visibility = Visibility.Collapsed;
					this.grdPlugin.Visibility = Visibility.Collapsed;
					this.grdMainConfig.Visibility = Visibility.Visible;
					this.grdConfigStart.Visibility = Visibility.Collapsed;
					this.grdNameNotes.Visibility = Visibility.Visible;
					this.grdMainConfig0.Visibility = Visibility.Collapsed;
					this.grdSections.Visibility = Visibility.Collapsed;
					this.grdLoadPrint.Visibility = Visibility.Collapsed;
					this.grdADF.Visibility = Visibility.Collapsed;
					success = true;
				}
				else
					ShowErrorMessage("Error loading reader configuration");
			}
			else
			{
				ShowErrorMessage("Error: No matching plug-in found.");
			}
			return success;
		}

		/// <summary>
		/// Loads a file into the caller's scanner object and leaves this control's view model and
		/// bindings untouched. It matches only by exact plug-in name, gives the scanner a new
		/// PlugIn read from that plug-in's file, and copies the picture and model.
		/// </summary>
		private bool OpenOfflineConfigFile(string fileName, ref Scanner scnObj)
		{
			bool success = false;
			string pluginName = "";
			string configVersion = "";
			PlugInFile plugInFile = new PlugInFile();
			ScannerParams.ValueChangedFlag = "^";
			OnlineFlowMode = false;
			if (!ScannerConfigManager.GetPlugInName(fileName, out pluginName, out configVersion))
			{
				ShowErrorMessage("Error loading reader configuration, no matching plug-in.");
				return success;
			}

			plugInFile = propViewModel.PlugInFileList.Where(x => x.DetailModel == pluginName).FirstOrDefault();
			if (plugInFile != null)
			{
				scnObj.PlugIn = new PlugIn();
				scnObj.PlugIn.Load(plugInFile.AbsolutePath);
				scnObj.PlugIn.PictureFile = plugInFile.PictureFile;
				scnObj.Model = plugInFile.Model;
				if (ScannerConfigManager.LoadConfig(fileName, ref scnObj))
				{
					success = true;
				}
				else
					ShowErrorMessage("Error loading reader configuration");
			}
			else
			{
				ShowErrorMessage("Error: No matching plug-in found.");
			}
			return success;
		}

		/// <summary>
		/// Both listed extensions go to OpenConfigFile, which reads the plug-in name from either
		/// file.
		/// </summary>
		private void BtnOpenConfigFile_OnClick(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
			dlg.Filter = "123RFID configuration files (*.rfdcfg)|*.rfdcfg|123Scan configuration files (*.scncfg) |*.scncfg";
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				OpenConfigFile(dlg.FileName);
			}
		}

		/// <summary>
		/// Centers the dialog over the main window. If setting the owner throws, for example when
		/// there is no current application or main window, it falls back to screen center.
		/// ImportPlugInFile also uses it for a success message, which then appears under the title
		/// "Error".
		/// </summary>
		public static void ShowErrorMessage(string msg)
		{
			MessageBox msgDlg = new MessageBox(msg, "Error", Controls.MessageBoxButtonEx.OK, Controls.MessageBoxImageEx.Error);
			try
			{
				msgDlg.Owner = Application.Current.MainWindow;
				msgDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			catch
			{
				msgDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			msgDlg.ShowDialog();
		}

		/// <summary>
		/// Same owner fallback as ShowErrorMessage, with a caller-given title but the same error
		/// icon.
		/// </summary>
		public static void ShowMessage(string msg, string dlgTitle)
		{
			MessageBox msgDlgMessage =
				new MessageBox(msg, dlgTitle, Controls.MessageBoxButtonEx.OK, Controls.MessageBoxImageEx.Error);
			try
			{
				msgDlgMessage.Owner = Application.Current.MainWindow;
				msgDlgMessage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			catch
			{
				msgDlgMessage.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}

			msgDlgMessage.ShowDialog();
		}

		private void BtnSaveFCDatConfig_OnClick(object sender, RoutedEventArgs e)
		{
			FCDATSaveDialog fcDlgSave = new FCDATSaveDialog(ref objScanner, ScnParams);
			try
			{
				fcDlgSave.Owner = Application.Current.MainWindow;
				fcDlgSave.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			catch
			{
				fcDlgSave.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			// This assignment runs after the try/catch, so the dialog opens centered on the screen
			// in every case.
			fcDlgSave.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			fcDlgSave.ShowDialog();
		}

		/// <summary>
		/// For a config file, a separate scanner object is loaded with its own plug-in and passed
		/// with an empty DAT path. For a DAT file, the control's own scanner is passed with an
		/// empty config path. Any other extension does nothing.
		/// </summary>
		private void BtnLoadConfig_OnClick(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
			dlg.Filter = "123RFID configuration files (*.rfdcfg)|*.rfdcfg|123RFID DAT files (*.dat) |*.dat";
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				string scnConfigFilePath = "";
				string fcDatFilePath = "";
				if (Path.GetExtension(dlg.FileName).ToLower() == ".rfdcfg")
				{
					scnConfigFilePath = dlg.FileName;
					ScannerParams scnParams = new ScannerParams();
					ScannerConfigManager.InitConfigParams(ref scnParams);
					Scanner scnObj = new Scanner("", "");
					// Returns without opening the dialog; OpenOfflineConfigFile has already shown
					// the error.
					if (!OpenOfflineConfigFile(scnConfigFilePath, ref scnObj))
					{
						return;
					}
					FCDATLoadDialog fcDlgLoad = new FCDATLoadDialog(ref scnObj, ScnParams, false, scnConfigFilePath, fcDatFilePath);
					try
					{
						fcDlgLoad.Owner = Application.Current.MainWindow;
						fcDlgLoad.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					}
					catch
					{
						fcDlgLoad.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					}
					fcDlgLoad.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					fcDlgLoad.ShowDialog();
				}
				else if (Path.GetExtension(dlg.FileName).ToLower() == ".dat")
				{
					fcDatFilePath = dlg.FileName;
					FCDATLoadDialog fcDlgLoad = new FCDATLoadDialog(ref objScanner, ScnParams, false, scnConfigFilePath, fcDatFilePath);
					try
					{
						fcDlgLoad.Owner = Application.Current.MainWindow;
						fcDlgLoad.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					}
					catch
					{
						fcDlgLoad.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					}
					fcDlgLoad.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					fcDlgLoad.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Saves the current configuration to a timestamped file under a "ConfigFiles" folder in
		/// the temp directory and opens a mail window with it attached. Exceptions are caught and
		/// shown, and the file is deleted afterwards in every case.
		/// </summary>
		private void BtnEmail_OnClick(object sender, RoutedEventArgs e)
		{
			string fileName = "";
			try
			{
				// GetTempPath ends with a directory separator, so plain concatenation gives a
				// subfolder of the temp directory.
				string tempFolder = System.IO.Path.GetTempPath() + "ConfigFiles";
				if (!System.IO.Directory.Exists(tempFolder))
				{
					System.IO.Directory.CreateDirectory(tempFolder);
				}

				string title = "123RFID Desktop Configuration File";
				string mailBody = "123RFID Desktop Configuration File";

				//Attachment file
				DateTime now = DateTime.Now;
				fileName = tempFolder + "\\123RFID_Config_File_" + ObjScanner.PlugIn.Family + "_" +
				           now.ToString("MM_dd_yy_hh_mm_ss_fff") + ".rfdcfg";
				if (!ScannerConfigManager.SaveConfig(fileName, ref objScanner, ScnParams))
				{
					ShowErrorMessage("Error saving configuration file.");
				}
				else
				{
					EMailClient oClient = new EMailClient();
					if (!oClient.ShowMailPopup(title, mailBody, fileName))
						ShowErrorMessage("Error calling e-mail client.");
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage(ex.ToString());
			}
			// fileName is set before SaveConfig runs, so the File.Exists check guards the case
			// where saving failed before the file was written.
			if (!string.IsNullOrEmpty(fileName))
			{
				if (System.IO.File.Exists(fileName))
					System.IO.File.Delete(fileName);
			}
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		private void BtnImportPlugIn_OnClick(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
			dlg.Filter = "123RFID plug-in files (*.scnplg)|*.scnplg";
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ImportPlugInFile(dlg.FileName);
			}
		}

		/// <summary>
		/// Imports the plug-in file, then rebuilds groups and plug-in settings on the current view
		/// model so the new plug-in appears in the list.
		/// </summary>
		private void ImportPlugInFile(string pluginFileName)
		{
			PlugInFile pluginFile = new PlugInFile();
			string errorMessage = "";

			if (PlugInFile.ImportPlugIn(pluginFileName, out errorMessage))
			{
				ScannerParams objParamsConfig = new ScannerParams();
				ScannerConfigManager.InitConfigParams(ref objParamsConfig);

				//Use this function to maintain state and still rebuild property grid
				propViewModel = PropertyGridViewModel.GetCurrentPropertyGridViewModel();
				propViewModel.MainGroups = new ObservableCollection<MainGroup>();
				propViewModel.LoadData();
				propViewModel.LoadPlugInSettings(objParamsConfig, false);
				propViewModel.ScannerObj.ConfigName = propViewModel.ScannerObj.PlugIn.ConfigName;
				propViewModel.ScannerObj.ConfigFileVersion = propViewModel.ScannerObj.PlugIn.ConfigVersion;
				this.ObjScanner.Notes = "";
				ObjScanner = propViewModel.ScannerObj;
				this.DataContext = propViewModel;
				ShowErrorMessage("Plug-in successfully imported.");
			}
			else
			{
				ShowErrorMessage("Error importing plug-in.  " + errorMessage);
			}
		}

		/// <summary>
		/// Each time the control loads, it resets the mode image to the offline picture and clears
		/// the caption.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.offCon.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/Offline.png", UriKind.RelativeOrAbsolute));
			this.offConText.Text = "";
		}

		/// <summary>
		/// Detaches the parameter-changed handler from the current view model only; earlier,
		/// replaced view models are not touched.
		/// </summary>
		public void DeInit()
		{
			if (propViewModel != null)
			{
				propViewModel.OnScannerParameterChanged -= PropViewModel_OnScannerParameterChanged;
			}
		}

		/// <summary>
		/// When the control becomes visible, it queues work at ApplicationIdle to set the host
		/// window's help caption and content. The host window must implement IMainUI. The try/catch
		/// covers only the queuing, not exceptions raised later inside the queued action.
		/// </summary>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if ((bool)e.NewValue)
				{
					Globals.UIDispatcher.BeginInvoke(new Action(() =>
					{
						IMainUI main = Window.GetWindow(this) as RFIDReaderTool.Common.Interface.IMainUI;
						if (main == null)
						{
							return;
						}

						main.SetHelpWith123RFIDText("Help with Offline Config");
						if (helpDialog == null)
						{
							helpDialog = new RichTextBox
							{
								Background = System.Windows.Media.Brushes.Transparent,
								BorderBrush = System.Windows.Media.Brushes.Transparent,
								BorderThickness = new System.Windows.Thickness(0),
								IsReadOnly = true,
								Width = 640,
							};

							// The RTF help text is read from a resource in the entry assembly and
							// loaded into the box by replacing its whole selection.
							var stream = System.Reflection.Assembly.GetEntryAssembly()
								.GetManifestResourceStream("RFIDReaderToolUI.Assets.OfflineConfiguration.rtf");
							helpDialog.SelectAll();
							helpDialog.Selection.Load(stream, System.Windows.DataFormats.Rtf);
						}

						main.SetHelpWith123RFIDContent(helpDialog);
					}), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Load scanner configuration based on connected scanner
		/// </summary>
		/// <param name="plugInName"></param>
		/// <param name="reader"></param>
		/// <param name="curScanner"></param>
		/// <returns></returns>
		public bool LoadOnlineConfig(string plugInName, IReader reader, ref Scanner curScanner)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			PlugInFile plugInFile;
			plugInFile = propViewModel.PlugInFileList.Where(x => x.DetailModel.StartsWith(plugInName)).LastOrDefault();


			if (plugInFile != null)
			{
				ScannerParams.ValueChangedFlag = "";
				selectedPlginFile = propViewModel.PlugInFileList[plugInFile.FileIndex];
				propViewModel = PropertyGridViewModel.GetNewPropertyGridViewModel();
				// Attached before loading, but the handler writes nothing while OnlineFlowMode is
				// false, and this method sets it true only after the scanner group is found.
				propViewModel.OnScannerParameterChanged += PropViewModel_OnScannerParameterChanged;
				propViewModel.MainGroups = new ObservableCollection<MainGroup>();
				propViewModel.SelectedScannerModel = selectedPlginFile.ModelDesc;
				propViewModel.RFIDSettingsOnly = false;

				//Load model file
				propViewModel.LoadData(plugInFile.AbsolutePath);

				objScanner = propViewModel.ScannerObj;

				//Copy the scanner information from the actual scanner to the param objects
				curScanner.PlugIn = objScanner.PlugIn;

				//Create plug-in list
				propViewModel.LoadPlugInSettings(ScnParams, true);

				// From here on, the view model edits the caller's scanner object.
				propViewModel.ScannerObj = curScanner;


				//Copy the config name and the version from the plugin
				propViewModel.ScannerObj.ConfigName = propViewModel.ScannerObj.PlugIn.ConfigName;
				propViewModel.ScannerObj.ConfigFileVersion = propViewModel.ScannerObj.PlugIn.ConfigVersion;

				propViewModel.ScannerImage = new BitmapImage(new Uri(plugInFile.PictureFile));
				ScnParams.RFIDSettingsOnly = propViewModel.RFIDSettingsOnly;
				// On failure, SelectScannerSettings has already hidden grdMainConfig, and
				// CurrentReader and OnlineFlowMode keep their earlier values.
				if (SelectScannerSettings())
				{
					this.CurrentReader = reader;
					this.OnlineFlowMode = true;
					OnlineScannerObject = propViewModel.ScannerObj;
					this.DataContext = propViewModel;
					grdStart.Visibility = Visibility.Collapsed;
					grdRFID.Visibility = Visibility.Collapsed;
					grdPlugin.Visibility = Visibility.Collapsed;
					grdConfigStart.Visibility = Visibility.Collapsed;
					grdMainConfig0.Visibility = Visibility.Collapsed;
					grdSections.Visibility = Visibility.Collapsed;
					grdLoadPrint.Visibility = Visibility.Collapsed;
					grdMainConfig.Visibility = Visibility.Visible;
					// Hides the group column and removes the config margin so the details fill the
					// width in online mode.
					grdGroups.Visibility = Visibility.Collapsed;
					grdMainConfig.ColumnDefinitions[0].Width = new GridLength(0);
					grdConfig.Margin = new Thickness(0);
					grdNameNotes.Visibility = Visibility.Collapsed;
					// grdSections was collapsed a few lines above; this leaves it visible.
					grdSections.Visibility = Visibility.Visible;
					grdDetails.Visibility = Visibility.Visible;
					grdADF.Visibility = Visibility.Collapsed;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
					return true;
				}
				else
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
					return false;
				}
			}
			else
			{
				ShowErrorMessage("Error loading reader configuration");
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				return false;
			}
		}

		/// <summary>
		/// Get real attribute values from scanner for all config
		/// parameters for this model
		/// </summary>
		public void GetOnlineScannerSettings()
		{
			int status = 1;
			List<int> paramIdList = objScanner.PlugIn.ParamCat.AllParams.Keys.ToList();
			// status starts at 1 (failure) and is an out argument the reader call sets to the
			// result.
			List<KeyValuePair<int, RSMAttribute>> attributeList = Globals.SelectedReader.Scanner.GetAllAttributes(paramIdList, out status);
			// Now we need to update all parameters in view
			OnUpdateScannerSettingsGrid(attributeList, status);
		}

		/// <summary>
		/// Detaches the change handler while LoadConfigParamList applies the values read from the
		/// scanner, so loading them does not write back to the reader. The handler is reattached on
		/// both the load-failure and success paths. The null-scanner return happens before
		/// reattaching and leaves it detached.
		/// </summary>
		public bool ShowOnlineGrid(ref Scanner curScanner, List<KeyValuePair<int, RSMAttribute>> attribList)
		{
			grdADF.Visibility = Visibility.Collapsed;
			propViewModel.OnScannerParameterChanged -= PropViewModel_OnScannerParameterChanged;
			if (curScanner == null)
			{
				ShowErrorMessage("Error loading reader scanner settings, invalid SSI reader");
				return false;
			}
			if (!ScannerConfigManager.LoadConfigParamList(ref attribList, ref curScanner))
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				ShowErrorMessage("Error loading reader scanner settings");
				propViewModel.OnScannerParameterChanged += PropViewModel_OnScannerParameterChanged;
				return false;
			}
			propViewModel.OnScannerParameterChanged += PropViewModel_OnScannerParameterChanged;
			// Returns false with grdMainConfig hidden when no scanner settings group exists.
			if (SelectAllScannerSettings())
			{
				this.OnlineFlowMode = true;
				OnlineScannerObject = propViewModel.ScannerObj;
				this.DataContext = propViewModel;
				grdStart.Visibility = Visibility.Collapsed;
				grdRFID.Visibility = Visibility.Collapsed;
				grdPlugin.Visibility = Visibility.Collapsed;
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdMainConfig0.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
				grdMainConfig.Visibility = Visibility.Visible;
				grdGroups.Visibility = Visibility.Collapsed;
				grdMainConfig.ColumnDefinitions[0].Width = new GridLength(0);
				grdConfig.Margin = new Thickness(0);
				grdNameNotes.Visibility = Visibility.Collapsed;
				grdSections.Visibility = Visibility.Visible;
				grdDetails.Visibility = Visibility.Visible;
				grdADF.Visibility = Visibility.Collapsed;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				return true;
			}
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			return false;
		}

		/// <summary>
		/// Same group selection as SelectScannerSettings, but it collapses grdADF instead of
		/// showing it.
		/// </summary>
		private bool SelectAllScannerSettings()
		{
			bool scannerGroupFound = false;

			for (int j = 0; j < propViewModel.MainGroups.Count; j++)
			{
				if (propViewModel.MainGroups[j].MainGroupDesc == ScannerSettingsGroup)
				{
					propViewModel.MainGroups[j].IsSelected = true;
					scannerGroupFound = true;
				}
				else
				{
					propViewModel.MainGroups[j].IsSelected = false;
				}
			}

			if (scannerGroupFound)
			{
				grdConfigStart.Visibility = Visibility.Collapsed;
				grdNameNotes.Visibility = Visibility.Collapsed;
				grdLoadPrint.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Collapsed;
				grdSections.Visibility = Visibility.Visible;
				propViewModel.CurrentGroup = ScannerSettingsGroup;
				grdMainConfig0.Visibility = Visibility.Collapsed;
			}
			else
			{
				grdMainConfig.Visibility = Visibility.Hidden;
			}
			return scannerGroupFound;
		}

		/// <summary>
		/// Writes one edited parameter to the reader as a one-element attribute list, only while in
		/// online mode with the static switch on. Each failed write shows its own error.
		/// </summary>
		private void PropViewModel_OnScannerParameterChanged(int paramID, string dataType, string paramValue)
		{
			if (this.OnlineFlowMode && LoadOnlineSettingsToScanner)
			{
				if (this.CurrentReader == null || this.CurrentReader.Scanner == null)
				{
					ShowErrorMessage("Error setting reader configuration");
					return;
				}

				List<KeyValuePair<int, RSMAttribute>> attributeList = new List<KeyValuePair<int, RSMAttribute>>();
				RSMAttribute param = new RSMAttribute() {ID = paramID, DataType = dataType, Value = paramValue};
				attributeList.Add(new KeyValuePair<int, RSMAttribute>(paramID, param));
				int status = this.CurrentReader.Scanner.SetAllAttributes(attributeList);
				if (status != STATUS_SUCCESS)
				{
					ShowErrorMessage("Error setting reader parameter");
				}
			}
		}

		/// <summary>
		/// Compares the label with sub-groups across all main groups, so equal labels in different
		/// groups are all selected; groups with null SubGroups are skipped.
		/// </summary>
		private void SetSubGroupSelection(string currentGroup)
		{
			for (int j = 0; j < propViewModel.MainGroups.Count; j++)
			{
				if (propViewModel.MainGroups[j].SubGroups != null)
				{
					for (int k = 0; k < propViewModel.MainGroups[j].SubGroups.Count; k++)
					{
						if (currentGroup == propViewModel.MainGroups[j].SubGroups[k].SubGroupDesc)
							propViewModel.MainGroups[j].SubGroups[k].IsSelected = true;
						else
							propViewModel.MainGroups[j].SubGroups[k].IsSelected = false;
					}
				}
			}
		}

		/// <summary>
		/// "Simple Data Formatting" moves grdADF from grdConfig into grdDetails and hides the
		/// parameter list. Any other sub-group moves it back, hides it, and scrolls svDetails to
		/// the TextBlock named lblGroupDesc whose text equals the clicked label.
		/// </summary>
		private void BtnSubGroup_OnClick(object sender, RoutedEventArgs e)
		{
			string currentGroup = ((ToggleButton)sender).Content.ToString();
			SetSubGroupSelection(currentGroup);
			List<DependencyObject> objList = new List<DependencyObject>();
			ScrollViewer sv = svDetails;
			string subGroupDesc = ((ToggleButton)sender).Content.ToString();
			string ctrlName = "lblGroupDesc";
			if (currentGroup == "Simple Data Formatting")
			{
				if (grdConfig.Children.Contains(grdADF))
					grdConfig.Children.Remove(grdADF);
				if (grdDetails.Children.Contains(grdADF) == false)
					grdDetails.Children.Add(grdADF);
				ctrlItemsList.Visibility = Visibility.Collapsed;
				grdADF.Visibility = Visibility.Visible;
				return;
			}
			else
			{
				if (grdDetails.Children.Contains(grdADF))
					grdDetails.Children.Remove(grdADF);
				if (grdConfig.Children.Contains(grdADF) == false)
					grdConfig.Children.Add(grdADF);
				ctrlItemsList.Visibility = Visibility.Visible;
				grdADF.Visibility = Visibility.Collapsed;
			}

			// Assumes the item list has at least one item; only the first item's container is
			// searched for the heading.
			object ctrl = ctrlItemsList.Items[0];
			if (ctrl != null)
			{
				DependencyObject obj = ctrlItemsList.ItemContainerGenerator.ContainerFromItem(ctrl);
				GetVisualTreeControls(obj, ctrlName, ref objList);
				foreach (DependencyObject depObj in objList)
				{
					FrameworkElement control = depObj as FrameworkElement;
					if (control != null)
					{
						TextBlock txtBlock = control as TextBlock;
						if (txtBlock != null)
						{
							if (txtBlock.Text == subGroupDesc)
							{
								// The point is measured from the top of ctrlItemsList; a heading
								// 480 units below that top scrolls svDetails to offset 480.
								Point relativePoint = control.TranslatePoint(new Point(0, 0), ctrlItemsList);
								sv.ScrollToVerticalOffset(relativePoint.Y);
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursive function that collects the text blocks with the given name
		/// below the passed object
		/// </summary>
		/// <param name="obj">The parent to recurse through</param>
		/// <param name="name">The name of the control to search for</param>
		/// <param name="ctrlList">List of controls found</param>
		/// <returns></returns>
		private DependencyObject GetVisualTreeControls(DependencyObject obj, string name, ref List<DependencyObject> ctrlList)
		{
			DependencyObject child = null;
			int childNumber = VisualTreeHelper.GetChildrenCount(obj);
			for (int i = 0; i < childNumber; i++)
			{
				DependencyObject v = (DependencyObject)VisualTreeHelper.GetChild(obj, i);
				FrameworkElement element = v as FrameworkElement;
				if (element != null)
				{
					if (element is TextBlock)
					{
						if (element.Name == name)
						{
							ctrlList.Add(element as FrameworkElement);
						}
					}
				}
				child = GetVisualTreeControls(v, name, ref ctrlList);
			}
			return child;
		}

		// Helper functions
		public static bool SetOfflineConfigurationAttribute(int id, string dataType, string attributeValue)
		{
			// Static, so it acts on the scanner of the shared current view model, not on this
			// instance's fields. An unknown id returns false and changes nothing.
			if (PropertyGridViewModel.GetCurrentPropertyGridViewModel().ScannerObj.PlugIn.ParamCat.AllParams.ContainsKey(id))
			{
				Parameter param =
					PropertyGridViewModel.GetCurrentPropertyGridViewModel().ScannerObj.PlugIn.ParamCat.AllParams[id];
				ScannerConfigManager.SetParamValue(ref param, attributeValue);
				// SetParamValue takes the parameter by ref and may replace it, so the result is
				// stored back under the same key.
				PropertyGridViewModel.GetCurrentPropertyGridViewModel().ScannerObj.PlugIn.ParamCat.AllParams[id] = param;
				return true;
			}
			else
				return false;
		}

		public static bool GetOfflineConfigurationAttribute(int id, out string attributeValue)
		{
			// Set to an empty string first, so a missing id returns false with "" as the value.
			attributeValue = "";
			if (PropertyGridViewModel.GetCurrentPropertyGridViewModel().ScannerObj.PlugIn.ParamCat.AllParams.ContainsKey(id))
			{
				attributeValue = PropertyGridViewModel.GetCurrentPropertyGridViewModel().ScannerObj.PlugIn.ParamCat.AllParams[id]
					.AttribValue;
				return true;
			}
			else
				return false;
		}
	}
}
