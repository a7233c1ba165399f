/*
 * SelectConfigUserControl only loads its XAML-defined layout and adds no behaviour of its own in
 * code.
 */
using System.Windows.Controls;

namespace RFIDReaderTool.Configuration.View
{
    /// <summary>
    /// Interaction logic for SelectConfigUserControl.xaml
    /// </summary>
    public partial class SelectConfigUserControl : UserControl
    {
        public SelectConfigUserControl()
        {
            this.InitializeComponent();
        }
    }
}
