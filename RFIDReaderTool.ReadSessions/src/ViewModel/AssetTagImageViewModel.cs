/*
 * Holds the bindable values for a rendered asset tag image: the image and logo bitmaps, the name,
 * the top and bottom text, and the foreground and background brushes. Each settable property
 * stores its value and then calls ViewModelBase.RaisePropertyChanged with its own name as a
 * string, so that string must match the property name for bindings to update. Width has no setter;
 * it is measured from AssetTopText each time it is read, while height stays at 340.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public class AssetTagImageViewModel : ViewModelBase
    {
        /// <summary>
        /// This starting value is replaced on every read of AssetWidth, so it is never returned as
        /// it stands.
        /// </summary>
        private double _assetWidth = 340;
        private double _height = 340;
        /// <summary>
        /// Both images start as empty BitmapImage objects rather than null.
        /// </summary>
        private BitmapImage _assetImage = new BitmapImage();
        private BitmapImage _assetLogo = new BitmapImage();
        private string _assetName = string.Empty;
        private string _assetTopText = string.Empty;
        private string _assetBottomText = string.Empty;
        private Brush _assetForeground = Brushes.Black;
        private Brush _assetBackground = Brushes.White;


        public AssetTagImageViewModel()
        { }
        #region Properties
        public double AssetWidth
        {
            get
            {
                // Measures AssetTopText as a single line of 24-unit Arial in the current thread's
                // culture; with the initial empty text the measured width is 0, so AssetWidth is
                // 40.
                FormattedText text = new FormattedText(AssetTopText, 
                    Thread.CurrentThread.CurrentCulture, 
                    FlowDirection.LeftToRight, 
                    new Typeface("Arial"), 
                    24,
                    Brushes.Black,
                    new NumberSubstitution(),
                    TextFormattingMode.Display);

                // For example, text measured at 200 wide gives 200 + 40 = 240. Setting
                // AssetTopText raises no change notice for AssetWidth, so a binding sees the new
                // width only when it reads the property again.
                _assetWidth = text.Width + (20 * 2); // ( margin of 20 on left and right )

                return _assetWidth;
            }
        }

        public double AssetHeight
        {
            // Height is fixed; nothing in this class changes _height.
            get { return _height; }
        }
        public BitmapImage AssetImage
        {
            get {return _assetImage;}
            set {
                _assetImage = value;
                this.RaisePropertyChanged("AssetImage");
            }
        }

        public BitmapImage AssetLogo
        {
            get { return _assetLogo; }
            set
            {
                _assetLogo = value;
                this.RaisePropertyChanged("AssetLogo");
            }
        }
        public string AssetName
        {
            get { return _assetName; }
            set
            {
                _assetName = value;
                this.RaisePropertyChanged("AssetName");
            }
        }

        public string AssetTopText
        {
            get
            {
                return _assetTopText;
            }
            set
            {
                _assetTopText = value;
                this.RaisePropertyChanged("AssetTopText");
            }
        }

        public string AssetBottomText
        {
            get
            {
                return _assetBottomText;
            }
            set
            {
                _assetBottomText = value;
                this.RaisePropertyChanged("AssetBottomText");
            }
        }

        public Brush AssetForeground
        {
            get
            {
                return _assetForeground;
            }
            set
            {
                _assetForeground = value;
                this.RaisePropertyChanged("AssetForeground");
            }
        }

        public Brush AssetBackground
        {
            get
            {
                return _assetBackground;
            }
            set
            {
                _assetBackground = value;
                this.RaisePropertyChanged("AssetBackground");
            }
        }
        #endregion
    }
}
