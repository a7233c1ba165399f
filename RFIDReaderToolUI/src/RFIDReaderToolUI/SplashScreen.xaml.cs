/*
 * Shows a splash window that closes itself five seconds after its content first renders.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RFIDReaderToolUI
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            this.InitializeComponent();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Thread thread = new Thread(() =>
            {
                Thread.Sleep(5000);
                // The wait runs off the UI thread, so closing must go back through the Dispatcher
                // to the window's own thread.
                this.Dispatcher.Invoke(() =>
                {
                    this.Close();
                });
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if the app exits first.
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
