/*
 * Backs a borderless About window whose own title bar and close and minimize buttons move and
 * control it. When it loads, it fills two text blocks with the running assembly's file version and
 * its target framework display name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Windows.Input;

namespace RFIDReaderToolUI
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Close button inside the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlatWindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }/// <summary>
         /// Minimize button inside the application
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>
        private void FlatWindowMinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// DragMove only works while the left mouse button is down, which this handler's event
        /// ensures.
        /// </summary>
        private void FlatTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Assembly RFIDReaderTool = Assembly.GetExecutingAssembly();
            // FileVersion is read from the version resource of the file on disk, not from the
            // assembly's own version number.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(RFIDReaderTool.Location);
            loadingTbl.Text = "Version: " + fileVersionInfo.FileVersion;

            // SingleOrDefault gives null when the attribute is absent and throws if more than one
            // is found.
            TargetFrameworkAttribute targetFrameworkAttribute = RFIDReaderTool.GetCustomAttributes(typeof(TargetFrameworkAttribute), false).Cast<TargetFrameworkAttribute>().SingleOrDefault();
            dotnetTbl.Text = targetFrameworkAttribute.FrameworkDisplayName;
        }
    }
}
