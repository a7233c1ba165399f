/*
 * A WPF window for editing one tag chosen from a read session. On load it asks the view model to
 * read the tag again, and it shows the edit grid only if the view model then holds that same tag
 * ID; otherwise it shows a retry message. Handheld readers also get kill/lock and tag-locate
 * controls. The code-behind keeps the EPC and user-data fields in step with the ASCII/Hex toggle
 * through the view model's working copies, filters keystrokes per mode, bounds offsets, and sends
 * locate progress to the UI. The caller must set SelectedTag before the window loads.
 */
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;
using RFIDReaderTool.Controls;
using RFIDReaderTool.ReadSessions.ViewModel;
using Symbol.RFID.SDK.Domain.Reader;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace RFIDReaderTool.ReadSessions.View
{
  /// <summary>
  /// Interaction logic for AccessOperationsControl.xaml
  /// </summary>
  public partial class AccessOperationsControl : Window
  {
    /// <summary>
    /// Taken from the DataContext that the XAML sets, and every handler below dereferences it.
    /// </summary>
    AccessOperationsViewModel vm = null;
    BackgroundWorker worker = new BackgroundWorker();

    /// <summary>
    /// Public field that the opener fills in; Window_Loaded, Button_Click and Window_Unloaded all
    /// read it.
    /// </summary>
    public FxTagDataSummary SelectedTag;

    public AccessOperationsControl()
    {
      InitializeComponent();

      try
      {
        // The DataContext exists only after InitializeComponent, so this cast has to follow that
        // call.
        vm = this.DataContext as AccessOperationsViewModel;
        vm.SetOwner(this);
        vm.ResultStatusText = "";
        // Forwards selection changes to the view model command and passes the ComboBox itself as
        // the parameter.
        EPCBits.SelectionChanged += (s, e) => vm.EPCSelectionChanged_Command.Execute(EPCBits);

        HHReader.ProximityPercentReceived += new EventHandler<ProximityPercentReceivedEventArgs>(HHReader_ProximityPercentReceived);
      }
      catch
      { }
    }   

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // The tag is handed over before the read so that the command and the later access operations
      // work on this tag.
      vm.SelectedTag = SelectedTag;

      vm.IsRetryDialog = true;
      vm.antennaId = SelectedTag.TagData.AntennaID;
      // The check below reads TagToReadOrWrite as soon as Execute returns, so it relies on the
      // command having updated that value by then.
      vm.ReadButton_Command.Execute(SelectedTag.TagID);

      // The read counts as a success only if the EPC now in the view model equals the selected
      // tag's ID string exactly.
      bool IsValidTag = vm.TagToReadOrWrite == SelectedTag.TagID;

      // Handheld readers show the kill/lock, locate and password controls, and the EPC and
      // user-data fields are narrowed to make room. Other readers hide these controls and widen
      // the fields.
      if (Globals.ConnectedReaders[SelectedTag.ReaderID].ReaderType == READERTYPE.HANDHELD)
      {
        AccessOptKillLockGid.Visibility = TagLocateTab.Visibility = Visibility.Visible;
        EPCPwdPanel.Visibility = UserPasswordTxt.Visibility = UserPwd.Visibility = Visibility.Visible;
        EPCBits.Width = 195;
        UserData.Width = 210;
      }
      else
      {
        AccessOptKillLockGid.Visibility = TagLocateTab.Visibility = Visibility.Collapsed;
        EPCPwdPanel.Visibility = UserPasswordTxt.Visibility = UserPwd.Visibility = Visibility.Collapsed;
        EPCBits.Width = 280;
        UserData.Width = 320;
      }

      if (IsValidTag) // Read success
      {
        vm.IsRetryDialog = false;
        this.Title = "Edit Tag Details";
        vm.AccessOperationGridVisibility = Visibility.Visible;
      }
      else // Read failed
      {
        // On failure the access grid is collapsed, so only the retry message and the read action
        // remain.
        this.Title = "Edit Read Error";
        vm.ResultStatusTextColor = Brushes.Red;
        vm.IsRetryDialog = true;
        vm.ResultStatusText = "The read operation failed.  Please try again.  If the problem persists, the tag might be out of range.";
        vm.AccessOperationGridVisibility = Visibility.Collapsed;
      }
    }

    private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // DragMove works only while the left mouse button is down, which this event guarantees.
      this.DragMove();
    }

    public void CloseWindow()
    {
      // Clearing the DataContext detaches the bindings before the view model is torn down.
      this.DataContext = null;
      vm.CloseViewModel();
      this.Close();
    }

    private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
    {
      CloseWindow();
    }

    private void FlatWindowMaximizeButton_Click(object sender, RoutedEventArgs e)
    {
    }

    private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Switches the EPC and user-data text between ASCII and hex display. The working copies always
    /// hold hex. If the user edited the field since the last switch, the edit is saved into the
    /// working copy; otherwise the display is rebuilt from it. Example: EPC edited to "41 42" and
    /// ASCII chosen gives workingEPC "4142", and the box shows HexToAscii("4142").
    /// </summary>
    private void asciiHexRadioButton_Click(object sender, RoutedEventArgs e)
    {
      // Clicks before Window_Loaded has filled the view model are ignored.
      if (!this.IsLoaded)
      {
        return;
      }
      RadioButton asciiHexButton = sender as RadioButton;
      if (asciiHexButton == null)
      {
        return;
      };
      if (asciiHexButton.IsChecked == false)
      {
        return;
      }
      // Any Content other than "ASCII" is treated as the hex choice.
      if ((string)asciiHexButton.Content == "ASCII")
      {
        if (!string.IsNullOrEmpty(vm.TagToReadOrWrite))
        {
          vm.IsToggleEvent = true;

          if (vm.IsEPCChanged) // User modified EPC - save changes to workingEPC
          {
            vm.workingEPC = System.Text.RegularExpressions.Regex.Replace(vm.TagToReadOrWrite, @"\s+", "");
            vm.TagToReadOrWrite = RFIDReaderTool.Common.Utilities.HexToAscii(vm.workingEPC);
          }
          else // Restore workingEPC value
          {
            vm.TagToReadOrWrite = RFIDReaderTool.Common.Utilities.HexToAscii(vm.workingEPC);
          }
        }
        else if (!string.IsNullOrEmpty(vm.originalEPC))
        {
          vm.TagToReadOrWrite = RFIDReaderTool.Common.Utilities.HexToAscii(vm.originalEPC);
        }

        // User data is converted only when the field has text and the tag supports user data;
        // unlike the EPC, there is no fallback to the original value.
        if (!string.IsNullOrEmpty(vm.TagUserData) && vm.SupportsUserData)
        {
          if (vm.IsUserDataChanged) // User modified user data - save changes to workingUserData
          {
            vm.workingUserData = System.Text.RegularExpressions.Regex.Replace(vm.TagUserData, @"\s+", "");
            vm.TagUserData = RFIDReaderTool.Common.Utilities.HexToAscii(vm.workingUserData);
          }
          else  // Restore workingUserData value
          {
            vm.TagUserData = RFIDReaderTool.Common.Utilities.HexToAscii(vm.workingUserData);
          }
        }
      }
      else // Entering Hex values
      {
        if (!string.IsNullOrEmpty(vm.TagToReadOrWrite))
        {
          vm.IsToggleEvent = true;

          if (vm.IsEPCChanged) // User modified EPC - save changes to workingEPC
          {
            // The typed ASCII is encoded to hex and both stored and shown as that hex string,
            // without spaces.
            vm.workingEPC = RFIDReaderTool.Common.Utilities.AsciiToHex(vm.TagToReadOrWrite);
            vm.TagToReadOrWrite = vm.workingEPC;
          }
          else  // Restore workingEPC value
          {
            vm.TagToReadOrWrite = vm.workingEPC;
          }
        }
        else if (!string.IsNullOrEmpty(vm.originalEPC))
        {
          vm.TagToReadOrWrite = vm.originalEPC;
        }

        if (!string.IsNullOrEmpty(vm.TagUserData) && vm.SupportsUserData)
        {
          if (vm.IsUserDataChanged) // User modified user data - save changes to workingUserData
          {
            vm.workingUserData = RFIDReaderTool.Common.Utilities.AsciiToHex(vm.TagUserData);
            vm.TagUserData = vm.workingUserData;
          }
          else  // Restore workingUserData value
          {
            vm.TagUserData = vm.workingUserData;
          }
        }
      }
      // Both flags are reset so that the next toggle restores from the working copies unless the
      // user types again.
      vm.IsEPCChanged = false;
      vm.IsUserDataChanged = false;
    }

    /// <summary>
    /// In hex mode it accepts only 0-9, a-f and A-F; in ASCII mode it accepts only printable
    /// characters 0x20–0x7E. Setting Handled drops the whole input chunk, so typing "g" in hex
    /// mode, or a tab (0x09) in ASCII mode, is rejected.
    /// </summary>
    private void EPCHexValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      if (ToHexButton.IsChecked == true)
      {
        ComboBox eDit = sender as ComboBox;
        if (eDit == null)
        {
          return;
        }

        System.Text.RegularExpressions.Regex.Replace(eDit.Text, @"\s+", "");
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9a-fA-F]+"); //regex that matches disallowed text
        e.Handled = regex.IsMatch(e.Text);
      }
      else
      {
        bool handle = false;
        foreach (var c in e.Text)
        {
          if (!(c >= 0x20 && c <= 0x7E))
          {
            handle = true;
            break;
          }
        }
        e.Handled = handle;
      }
    }

    /// <summary>
    /// Same per-mode filter as the EPC box, applied to the user-data TextBox.
    /// </summary>
    private void UserDataHexValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      if (ToHexButton.IsChecked == true)
      {
        TextBox eDit = sender as TextBox;
        if (eDit == null)
        {
          return;
        }

        System.Text.RegularExpressions.Regex.Replace(eDit.Text, @"\s+", "");
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9a-fA-F]+"); //regex that matches disallowed text
        e.Handled = regex.IsMatch(e.Text);
      }
      else
      {
        bool handle = false;
        foreach (var c in e.Text)
        {
          if (!(c >= 0x20 && c <= 0x7E))
          {
            handle = true;
            break;
          }
        }
        e.Handled = handle;
      }
    }

    /// <summary>
    /// Accepts digits only, so a minus sign or a decimal point can never be typed.
    /// </summary>
    private void PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+"); //regex that matches disallowed text
      e.Handled = regex.IsMatch(e.Text);
    }

    private void Offset_GotFocus(object sender, RoutedEventArgs e)
    {
      TextBox tb = sender as TextBox;
      if (tb == null)
      {
        return;
      }

      // Queued on the dispatcher so it runs after the current focus event; the caret ends up after
      // the last character.
      tb.Dispatcher.BeginInvoke((Action)(() =>
      {
        tb.Select(tb.Text.Length, 0);
      }));
    }

    private void Offset_LostFocus(object sender, RoutedEventArgs e)
    {
      TextBox offset = sender as TextBox;
      if (offset == null)
      {
        return;
      }

      if (string.IsNullOrWhiteSpace(offset.Text))
      {
        offset.Text = "0";
      }

      string os2 = offset.Text.Replace(" ", string.Empty);

      // os2 may hold non-digits. PreviewTextInput only admits 0-9, but pasted text
      // does not pass through it.
      int os2Value;
      // Caps the offset at one less than a quarter of the stored original user-data length.
      // Example: a 32-character originalUserData gives 8, so an offset of 8 or more becomes 7.
      // Text that doesn't parse is left unchanged.
      if (vm.originalUserData != null && vm.originalUserData.Length > 0 && int.TryParse(os2, out os2Value) && os2Value >= (vm.originalUserData.Length / 4))
      {
        offset.Text = ((vm.originalUserData.Length / 4) - 1).ToString();
      }
    }

    private void length_LostFocus(object sender, RoutedEventArgs e)
    {
      TextBox length = sender as TextBox;
      if (length == null)
      {
        return;
      }

      // Only an empty value is replaced; the length is not capped.
      if (string.IsNullOrWhiteSpace(length.Text))
      {
        length.Text = "0";
      }
    }
    private void EPCBits_Loaded(object sender, RoutedEventArgs e)
    {
      ComboBox cbo = sender as ComboBox;

      if (cbo == null)
      {
        return;
      }
      // PART_EditableTextBox is the inner text box of an editable ComboBox template, reachable
      // once the template has been applied at Loaded. Its input is limited to 128 characters.
      TextBox tb = cbo.Template.FindName("PART_EditableTextBox", cbo) as TextBox;
      if (tb == null)
      {
        return;
      }
      tb.SetValue(TextBox.MaxLengthProperty, (int)128);
    }

    private void ReadButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // PreviewMouseDown fires before Click, so the old status text is cleared before the read
      // command runs.
      ResultStatus.Text = "";
    }

    /// <summary>
    /// Resets the proximity display, starts locating the selected tag, then sets Start/Stop from
    /// whether the locate is actually running. The access tab is disabled during the locate.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      lblLocate.Dispatcher.BeginInvoke((Action)(() =>
      {
        lblLocate.Text = "0";
      }));

      TagLocateProgressBar.Dispatcher.BeginInvoke((Action)(() =>
      {
        TagLocateProgressBar.Value = 0;
      }));

      vm.StartTagLocate(SelectedTag.TagID);

      btnStart.Dispatcher.BeginInvoke((Action)(() =>
      {
        StopButton.IsEnabled = ActiveReaderStatus.IsTagLocateRunning;
        btnStart.IsEnabled = !ActiveReaderStatus.IsTagLocateRunning;
      }));

      tabAccessOpt.Dispatcher.BeginInvoke((Action)(() =>
      {
        tabAccessOpt.IsEnabled = false;
      }));
    }

    /// <summary>
    /// Every update goes through the Dispatcher, so it runs on the UI thread whichever thread
    /// raises the event.
    /// </summary>
    private void HHReader_ProximityPercentReceived(object sender, ProximityPercentReceivedEventArgs e)
    {
      lblLocate.Dispatcher.BeginInvoke((Action)(() =>
      {
        lblLocate.Text = e.ProximityPercent.ToString();
      }));

      TagLocateProgressBar.Dispatcher.BeginInvoke((Action)(() =>
      {
        TagLocateProgressBar.Value = e.ProximityPercent;
      }));
    }

    private void StopButton_Click(object sender, RoutedEventArgs e)
    {
      // The buttons are set after the stop call from the reported running state, and the access
      // tab is enabled again.
      vm.StopTagLocate();

      StopButton.Dispatcher.BeginInvoke((Action)(() =>
      {
        StopButton.IsEnabled = ActiveReaderStatus.IsTagLocateRunning;
        btnStart.IsEnabled = !ActiveReaderStatus.IsTagLocateRunning;
      }));

      tabAccessOpt.Dispatcher.BeginInvoke((Action)(() =>
      {
        tabAccessOpt.IsEnabled = true;
      }));
    }

    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // Makes sure a handheld locate is stopped when the window goes away; any failure in the
        // reader lookup or the stop is ignored.
        if (Globals.ConnectedReaders[SelectedTag.ReaderID].ReaderType == READERTYPE.HANDHELD)
        {
          vm.StopTagLocate();
        }
      }
      catch
      {
      }
    }
  }
}
