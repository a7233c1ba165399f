// Stand-in for the outside library InTheHand (32feet): the Bluetooth device picker that the discovery
// screen opens to pair a new reader. It lists no devices, so no device comes back from it.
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
            return DialogResult.Cancel;
        }
    }
}
