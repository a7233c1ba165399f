/*
 * Lets the user pick a region and then a communication standard for the reader in
 * SelectedReaderForRegionSetting, and shows that standard's channels. The constructor fills the
 * region combo from GetSupportedRegions and puts a "Select a Region" placeholder in the standards
 * combo. Choosing a real region drops the placeholder from the region list, fetches that region's
 * standards into commuList and rebuilds the standards combo, prefixing "Choose Standard" when more
 * than one exists. Choosing a real standard stores it as SelectedCommustandard, builds
 * RegionChannels, sets the hopping flags and raises change notifications on the shared view model.
 * commuList must be filled by a region choice before a standard choice reads it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using static rfid.api.ReaderRegion;
using System.Windows.Controls;
using System.Windows.Media;

namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Interaction logic for RegionConfigurationWindow.xaml
    /// </summary>
    public partial class RegionConfigurationWindow : Window
    {
        #region Private

        /// <summary>
        /// Standards for the currently selected region. The standards combo shows their
        /// StandardName values, and the standard handler maps the chosen name back to an entry
        /// here. It stays null until a real region is selected.
        /// </summary>
        private CommunicationStandardInfo[] commuList;
        /// <summary>
        /// Backing list for the standards combo; it is cleared and refilled in place rather than
        /// replaced.
        /// </summary>
        private ObservableCollection<string> commuStandardList;
        /// <summary>
        /// Backing list for the region combo; the "Select a Region" placeholder is removed from it
        /// on the first real choice.
        /// </summary>
        private ObservableCollection<string> supportedRegions;
        #endregion
        public RegionConfigurationWindow()
        {
            InitializeComponent();
            DataContext = ViewModelStaticWrapper.readerDisocveryViewModel;
            // Stores this instance on the shared view model as RegionConfigurationWindowObject.
            ViewModelStaticWrapper.readerDisocveryViewModel.RegionConfigurationWindowObject = this;
            commuStandardList = new ObservableCollection<string>();
            Title = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderName + " Region Configuration";
            supportedRegions = new ObservableCollection<string>();
            // The empty collection created just above is replaced by whatever GetSupportedRegions
            // returns.
            supportedRegions = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetSupportedRegions();
            regionsCb.ItemsSource = supportedRegions;
            // GetSupportedRegions is called a second time here, and its first entry becomes the
            // initial selection.
            regionsCb.SelectedValue = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetSupportedRegions().FirstOrDefault();
            // When that first entry is the placeholder, the confirm box stays hidden until a real
            // standard is chosen; the standards handler makes it visible.
            if (regionsCb.SelectedValue.ToString() == "Select a Region")
            {
                confirmCheckBox.Visibility = Visibility.Collapsed;
            }
            confirmCheckBox.IsChecked = false;
            // The standards combo starts with only the placeholder, which the standards handler
            // treats as nothing chosen.
            commuStandardList.Add("Select a Region");
            commuStandardCb.ItemsSource = commuStandardList;
            commuStandardCb.SelectedValue = commuStandardList.FirstOrDefault();
            commuStandardCb.SelectedItem = commuStandardList.FirstOrDefault();

        }


        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void regionsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing the placeholder does nothing; any real region rebuilds the standards list.
            if (regionsCb.SelectedItem.ToString() != "Select a Region")
            {
                // Removing the placeholder stops it from being picked again; after the first time
                // this Remove finds nothing to remove.
                supportedRegions.Remove("Select a Region");
                regionsCb.ItemsSource = supportedRegions;   
                // Fetched each time the region changes; a null result empties the standards
                // list.
                commuList = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetCommunicationStandardForRegion(regionsCb.SelectedItem.ToString());

                if (commuList != null)
                {
                    if (commuStandardList != null && commuStandardList.Any())
                        commuStandardList.Clear();

                    // With more than one standard, a "Choose Standard" prompt goes first so the
                    // user must pick one. For example, standards A and B give ["Choose
                    // Standard","A","B"] with the prompt selected. A single standard A gives ["A"]
                    // with A selected at once.
                    if (commuList.Length > 1)
                    {
                        commuStandardList.Clear();
                        commuStandardList.Add("Choose Standard");
                    }

                    foreach (var commu in commuList)
                    {
                        commuStandardList.Add(commu.StandardName);
                    }
                }
                else
                {
                    // With no standards the combo is left empty with no selection, so the
                    // standards handler skips all of its work.
                    commuStandardList.Clear();
                }

                commuStandardCb.ItemsSource = commuStandardList;
                // Selecting the first entry makes it the current standard choice: either the
                // prompt or the only standard.
                commuStandardCb.SelectedValue = commuStandardList.FirstOrDefault();
                commuStandardCb.SelectedItem = commuStandardList.FirstOrDefault();

            }

        }

        private void commuStandardCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            if (commuStandardCb.SelectedItem != null)
            {
                // Either placeholder hides the hopping controls, the channel list and the confirm
                // box.
                if (commuStandardCb.SelectedItem.ToString() == "Choose Standard" || commuStandardCb.SelectedItem.ToString() == "Select a Region")
                {
                    FrequencyHoppingStack.Visibility = Visibility.Collapsed;
                    channelsListBox.Visibility = Visibility.Collapsed;
                    slectedChannelsTB.Visibility = Visibility.Collapsed;
                    confirmCheckBox.Visibility = Visibility.Collapsed;
                }
            }

            // Only a real standard name gets past this test; a null selection from an emptied list
            // skips everything.
            if (commuStandardCb != null && commuStandardCb.SelectedItem != null && commuStandardCb.SelectedItem.ToString() != "Select a Region" && commuStandardCb.SelectedItem.ToString() != "Choose Standard")
            {
                confirmCheckBox.Visibility = Visibility.Visible;
                // The "Choose Standard" prompt is added only when commuList has more than one
                // entry, so the same test decides when to remove it after a real pick.
                if (commuList.Length > 1)
                {
                    commuStandardList.Remove("Choose Standard");
                    commuStandardCb.ItemsSource = commuStandardList;
                }

                // Maps the displayed name back to its entry. If two names are equal the first one
                // wins, and the result is null if none matches.
                ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard = commuList.FirstOrDefault(x => x.StandardName == commuStandardCb.SelectedItem.ToString());
                if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard != null)
                {
                    // A fresh collection each time, so channels from the previously chosen
                    // standard do not remain.
                    ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels = new ObservableCollection<RegionChannel>();
                    if (ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels != null)
                        ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Clear();

                    // Channels are built only when both lists are non-empty. The loop walks the
                    // index list and reads the frequency at the same position, so the frequency
                    // list must be at least as long.
                    if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelIndexList != null && ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelIndexList.Any()
                        && ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelFrequencyValueList != null && ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelFrequencyValueList.Any()) // Hopping has to enter region/communications standard
                    {
                        for (int j = 0; j < ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelIndexList.Count(); j++)
                        {
                            // Takes the first five characters of the frequency's string form and
                            // puts a point after the third. For example, "902750" becomes "90275"
                            // and then "902.75". A value whose string is shorter than five
                            // characters makes Substring throw.
                            string value = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelFrequencyValueList[j].ToString().Substring(0, 5);
                            string val = value.Substring(0, 3) + "." + value.Substring(3, 2);

                            // ChannelIndex is the position in the list, ChannelIndexValue is the
                            // reader's own index for that channel, and every channel starts
                            // selected.
                            ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Add(new RegionChannel()
                            {
                                ChannelIndex = j,
                                ChannelIndexValue = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelIndexList[j],
                                ChannelValue = val,
                                IsSet = true,
                            });

                        }
                        FrequencyHoppingStack.Visibility = Visibility.Visible;
                        channelsListBox.Visibility = Visibility.Visible;
                        slectedChannelsTB.Visibility = Visibility.Visible;

                    }
                }

                //Hide Connect w/region of operation and link standard boxes if channels not available.
                if (!ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.ChannelIndexList.Any())
                {
                    FrequencyHoppingStack.Visibility = Visibility.Collapsed;
                    channelsListBox.Visibility = Visibility.Collapsed;
                    slectedChannelsTB.Visibility = Visibility.Collapsed;
                }

                // A standard with configurable hopping turns hopping on by default. Otherwise only
                // IsHoppingSupported is cleared, and IsFrequencyHoppingOn keeps its previous
                // value.
                if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedCommustandard.IsHoppingConfigurable == true)  //Reader suppports hopping
                {
                    ViewModelStaticWrapper.readerDisocveryViewModel.IsHoppingSupported = true;
                    ViewModelStaticWrapper.readerDisocveryViewModel.IsFrequencyHoppingOn = true;
                }
                else
                {
                    ViewModelStaticWrapper.readerDisocveryViewModel.IsHoppingSupported = false;
                }

                // Raises change notifications explicitly so bindings pick up the hopping state and
                // the new RegionChannels collection.
                ViewModelStaticWrapper.readerDisocveryViewModel.UpdateFrequencyHoppingOnPropertyChanged();
                ViewModelStaticWrapper.readerDisocveryViewModel.UpdateRegionChannelsPropertyChanged();
            }
        }

        private void HelpWithRegionSetupButton_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox rtb = new RichTextBox()
            {
                Background = Brushes.Transparent,
                Focusable = false,
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Transparent,
                IsReadOnly = true
            };
            // The help text is an RTF resource embedded in the entry assembly. SelectAll followed
            // by Load replaces the whole document of the read-only box with it.
            var stream = Assembly.GetEntryAssembly().GetManifestResourceStream("RFIDReaderToolUI.Assets.RegionSetupHelp.rtf");
            rtb.SelectAll();
            rtb.Selection.Load(stream, DataFormats.Rtf);

            RFIDReaderTool.Controls.HelpDialog.Show(rtb, "Help with Region Setup", false, false);
        }
    }
}
