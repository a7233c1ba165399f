using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// The busy spinner in a dark colour.
    /// </summary>
    public partial class BlackCircularProgressControl : UserControl {
        private readonly Storyboard spinStoryboard;

        public BlackCircularProgressControl() {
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
