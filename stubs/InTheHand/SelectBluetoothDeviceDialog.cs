// Stand-in for the outside library InTheHand (32feet): the Bluetooth device picker that the discovery
// screen opens to pair a new reader. It lists no devices; with AddNewDeviceWizard set it hands the
// pairing to the operating system's add-device wizard, and no device comes back from it.
using System.Diagnostics;
using System.Windows.Forms;

namespace InTheHand.Windows.Forms
{
    public class SelectBluetoothDeviceDialog
    {
        public bool ShowAuthenticated { get; set; }
        public bool ShowRemembered { get; set; }
        public bool ShowUnknown { get; set; }
        public bool AddNewDeviceWizard { get; set; }

        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            if (AddNewDeviceWizard)
            {
                try
                {
                    using (Process wizard = Process.Start("DevicePairingWizard.exe"))
                        wizard?.WaitForExit();
                }
                catch
                {
                }
            }
            return DialogResult.Cancel;
        }
    }
}
