/*
 * Describes one asset tag for display: an EPC string, image and logo file names, a friendly name,
 * top and bottom text, and foreground and background brushes. Every string starts empty rather
 * than null, so a new tag can be shown before any field is set.
 */
using System.Windows.Media;

namespace RFIDReaderTool.Common.Model
{
    public class AssetTag
    {
        private string _EPC = string.Empty;
        private string _imageFileName = string.Empty;
        private string _logoFileName = string.Empty;
        private string _friendlyName = string.Empty;
        private string _topText = string.Empty;
        private string _bottomText = string.Empty;

        public AssetTag()
        {
            Foreground = Brushes.Black;
            Background = Brushes.White;
        }

        public string EPC
        {
            set { _EPC = value; }
            get { return _EPC; }
        }

        public string ImageFileName
        {
            set { _imageFileName = value; }
            get { return _imageFileName; }
        }

        public string LogoFileName
        {
            set { _logoFileName = value; }
            get { return _logoFileName; }
        }

        public string FriendlyName
        {
            set { _friendlyName = value; }
            get { return _friendlyName; }
        }

        public string TopText
        {
            set { _topText = value; }
            get { return _topText; }
        }

        public string BottomText
        {
            set { _bottomText = value; }
            get { return _bottomText; }
        }

        /// <summary>
        /// Unlike the string properties, these auto-properties have no initializer; their
        /// black-on-white defaults come only from the constructor.
        /// </summary>
        public Brush Foreground { get; set; }

        public Brush Background { get; set; }
    }
}
