using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Busy spinner laid over a list; transparent and not hit-testable, so the list stays visible under it.
    /// </summary>
    public partial class CircularProgressControl : UserControl {
        private readonly Storyboard spinStoryboard;

        public CircularProgressControl() {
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
