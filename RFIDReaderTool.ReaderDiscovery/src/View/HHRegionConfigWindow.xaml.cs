/*
 * Lets the user pick an RF region and see its channels for the reader held in the shared view
 * model's SelectedReaderForRegionSetting. The constructor binds to that shared view model and logs
 * in to the reader. It then fills the region combo box with a placeholder followed by the reader's
 * supported region names, and keeps Region objects that map each name back to its reader key.
 * Choosing a region stores that key in SelectedRegion, asks the reader for the region's channels
 * and hopping support, and rebuilds RegionChannels for the bound list. Unloading the window logs
 * the reader out, pairing with the login done at construction.
 */
using RFIDReaderTool.ReaderDiscovery.ViewModel;
using RFIDReaderTool.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

//exception handling: https://msdn.microsoft.com/en-us/library/s9ht3z4f.aspx


namespace RFIDReaderTool.ReaderDiscovery.View
{
    /// <summary>
    /// Interaction logic for HHRegionConfigWindow.xaml
    /// </summary>
    public partial class HHRegionConfigWindow : Window
    {
        public HHRegionConfigWindow()
        {
            InitializeComponent();
            try
            {
                // The XAML bindings resolve against the shared view model, and registering this
                // window lets the view model reach it.
                this.DataContext = ViewModelStaticWrapper.readerDisocveryViewModel;
                ViewModelStaticWrapper.readerDisocveryViewModel.RegionConfigurationWindowObject = this;

                // The placeholder sits at index 0. regionsCb_SelectionChanged compares the
                // selected text against this exact string, so both literals must change together.
                RegionsList.Add("Select a Region");

                Title = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.ReaderName + " Region Configuration";
                confirmCheckBox.Visibility = Visibility.Hidden;
                confirmCheckBox.IsChecked = false;

                // Login must succeed before the reader is asked for regions. On failure the combo
                // box never gets an ItemsSource and stays empty.
                if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.Login())
                {
                    // The dictionary key is the reader-side region value and the dictionary value
                    // is the display name. For example, an entry with key "K1" and value "Name A"
                    // becomes Region { Name = "Name A", Value = "K1" }, and "Name A" is shown in
                    // the combo box.
                    Dictionary<string, string> supportedRegion = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetAllSupportedRegions();
                    if (supportedRegion != null && supportedRegion.Count > 0)
                    {
                        foreach (var item in supportedRegion)
                        {
                            Region obj = new Region();
                            {
                                obj.Name = item.Value;

                                RegionsList.Add(obj.Name);

                                obj.Value = item.Key;
                            };
                            SupportedRegions.Add(obj);
                        }
                    }

                    regionsCb.ItemsSource = RegionsList;
                    // The new ItemsSource leaves the index at -1, so setting 0 raises
                    // SelectionChanged with the placeholder. That runs the else branch, which
                    // disables the channel panel until a real region is chosen.
                    regionsCb.SelectedIndex = 0; //implicitly triggering regionsCb item selection change action;
                }
                else
                {
                    MessageBoxEx.Show("Unable to open region configuration window!", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                }
            }
            catch //exception
            {
                // Any exception from login or the region query lands here and shows the same error
                // as a failed login.
                this.Dispatcher.Invoke((Action)(() => //it should be executed in main context
                {
                    MessageBoxEx.Show("Unable to open region configuration window!", "Error", MessageBoxButtonEx.OK, MessageBoxImageEx.Error);
                }));
            }
        }

        /// <summary>
        /// RegionsList is the combo box source and holds the placeholder at index 0, so its indexes
        /// are one ahead of SupportedRegions.
        /// </summary>
        private ObservableCollection<Region> SupportedRegions = new ObservableCollection<Region>();
        private ObservableCollection<String> RegionsList = new ObservableCollection<string>();

        public System.Collections.ObjectModel.ObservableCollection<String> HHChannels = new System.Collections.ObjectModel.ObservableCollection<String>();

        private void regionsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!regionsCb.SelectedItem.ToString().Equals("Select a Region"))
            {
                confirmCheckBox.Visibility = Visibility.Visible;

                //2nd Combobox
                pnlChannelsList.IsEnabled = true;
                channelsListBox.Background = Brushes.White;

                // The display name is looked up back to its reader key. With duplicate names, the
                // first match wins.
                ViewModelStaticWrapper.readerDisocveryViewModel.SelectedRegion = SupportedRegions.Where(ee => ee.Name == regionsCb.SelectedItem.ToString()).FirstOrDefault().Value;

                //Listview
                if (regionsCb.SelectedItem != null)
                {
                    // The list and its label are hidden while the channels are rebuilt, and shown
                    // again once the collection is filled.
                    channelsListBox.Visibility = Visibility.Hidden;
                    slectedChannelsTB.Visibility = Visibility.Hidden;
                }

                if (ViewModelStaticWrapper.readerDisocveryViewModel.SelectedRegion != null)
                {
                    ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels = new System.Collections.ObjectModel.ObservableCollection<ViewModel.RegionChannel>();

                    if (ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels != null)
                    {
                        ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Clear();
                    }
                    List<string> channelList = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetChannels(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedRegion);
                    // Hopping support is queried once per region and copied onto every channel of
                    // that region.
                    bool isSupportHopping = ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.GetHopping(ViewModelStaticWrapper.readerDisocveryViewModel.SelectedRegion);

                    foreach (string item in channelList)
                    {
                        // Every channel starts with IsSet true, so all channels of a region begin
                        // selected.
                        ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels.Add(new ViewModel.RegionChannel { ChannelValue = item, IsSet = true, IsHop = isSupportHopping });
                    }

                    channelsListBox.Visibility = Visibility.Visible;
                    slectedChannelsTB.Visibility = Visibility.Visible;
                }//if none channels in the selected region is available, then "shadow label" will be displayed
            }
            else
            {
                // The placeholder is selected: disable and clear the channel list and hide the
                // confirmation box.
                pnlChannelsList.IsEnabled = false;
                channelsListBox.Background = Brushes.Transparent;
                confirmCheckBox.Visibility = Visibility.Hidden;
                ViewModelStaticWrapper.readerDisocveryViewModel.RegionChannels = null;
            }
            // Called on both branches so that bindings refresh after RegionChannels is replaced or
            // set to null.
            ViewModelStaticWrapper.readerDisocveryViewModel.UpdateRegionChannelsPropertyChanged();
        }

        //mouse down event
        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();//drag the window to another location on the screen
        }

        //close window
        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Logout the reader during unloading
            try
            {
                if (ViewModelStaticWrapper.readerDisocveryViewModel != null)
                {
                    // Pairs with the Login in the constructor. Any exception is swallowed so that
                    // closing the window is never blocked.
                    ViewModelStaticWrapper.readerDisocveryViewModel.SelectedReaderForRegionSetting.Logout();
                }
            }
            catch { }
        }
    }


    /// <summary>
    /// Pairs a region display name with the reader-side key that GetChannels and GetHopping expect.
    /// </summary>
    public class Region
    {
        public String Name { get; set; }
        public String Value { get; set; }
    }
}
