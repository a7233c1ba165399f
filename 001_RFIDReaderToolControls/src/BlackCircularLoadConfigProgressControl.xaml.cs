using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Dark busy spinner with a caption, shown while a configuration loads.
    /// </summary>
    public partial class BlackCircularLoadConfigProgressControl : UserControl {
        private readonly Storyboard spinStoryboard;

        public BlackCircularLoadConfigProgressControl() {
            InitializeComponent();
            spinStoryboard = (Storyboard)Resources["spinStoryboard"];
        }

        /// <summary>
        /// Spins only while shown; callers show and hide it through Visibility.
        /// </summary>
        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (IsVisible)
                spinStoryboard.Begin(this, true);
            else
                spinStoryboard.Stop(this);
        }
    }
}
