using Microsoft.Win32;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RFIDReaderTool.Common
{
    /// <summary>
    /// Shared helpers: hex/ASCII conversion of tag data, IPv4 text check, the .NET version in the
    /// registry, the per-user data folder and a few WPF tree and colour helpers.
    /// </summary>
    public static class Utilities
    {
        private const string NDP_FULL_KEY = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        // Release value of .NET 4.5.2, the lowest the tool runs on.
        private const int RELEASE_452 = 379893;
        // Shown for a byte that has no printable ASCII character.
        private const char NON_PRINTABLE = 'Ø';

        /// <summary>
        /// True when the registry reports .NET 4.5.2 or later.
        /// </summary>
        public static bool Is452Plus
        {
            get { return GetRelease() >= RELEASE_452; }
        }

        private static int GetRelease()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(NDP_FULL_KEY))
            {
                object release = ndpKey?.GetValue("Release");
                return release != null ? Convert.ToInt32(release) : 0;
            }
        }

        /// <summary>
        /// The installed .NET 4.5+ version read from the Release value, or "No 4.5 or later
        /// version detected".
        /// </summary>
        public static string Get45PlusFromRegistry()
        {
            int release = GetRelease();
            if (release >= 528040) return "4.8 or later";
            if (release >= 461808) return "4.7.2";
            if (release >= 461308) return "4.7.1";
            if (release >= 460798) return "4.7";
            if (release >= 394802) return "4.6.2";
            if (release >= 394254) return "4.6.1";
            if (release >= 393295) return "4.6";
            if (release >= 379893) return "4.5.2";
            if (release >= 378675) return "4.5.1";
            if (release >= 378389) return "4.5";
            return "No 4.5 or later version detected";
        }

        /// <summary>
        /// The user's application data folder, without a trailing backslash.
        /// </summary>
        public static string getApplicationDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// True only for a dotted quad of four numbers 0..255.
        /// </summary>
        public static bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
                return false;
            string[] parts = ipString.Split('.');
            return parts.Length == 4 && parts.All(p => p.Length > 0 && p.All(char.IsDigit) && byte.TryParse(p, out byte _));
        }

        /// <summary>
        /// Two hex digits per byte: "E200" gives {0xE2, 0x00}.
        /// </summary>
        public static byte[] getBytesFromHex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Upper-case hex digits without separators.
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// Each pair of hex digits becomes one character.
        /// </summary>
        public static string HexToAscii(string hex)
        {
            return new string(getBytesFromHex(hex).Select(b => (char)b).ToArray());
        }

        /// <summary>
        /// Each character becomes two upper-case hex digits.
        /// </summary>
        public static string AsciiToHex(string ascii)
        {
            StringBuilder hex = new StringBuilder();
            foreach (char c in ascii)
            {
                hex.Append(((byte)c).ToString("X2"));
            }
            return hex.ToString();
        }

        /// <summary>
        /// Converts a pattern list such as "4142*,43": ',' and '*' are kept, every hex pair between
        /// them becomes a character, and a byte with no printable character becomes 'Ø'.
        /// </summary>
        public static string MultiHexToAscii(string hexPatterns)
        {
            StringBuilder ascii = new StringBuilder();
            StringBuilder hex = new StringBuilder();
            foreach (char c in hexPatterns + ",")
            {
                if (c == ',' || c == '*')
                {
                    foreach (byte b in getBytesFromHex(hex.ToString()))
                    {
                        ascii.Append(b >= 0x20 && b < 0x7F ? (char)b : NON_PRINTABLE);
                    }
                    hex.Clear();
                    ascii.Append(c);
                }
                else
                {
                    hex.Append(c);
                }
            }
            return ascii.ToString(0, ascii.Length - 1);
        }

        /// <summary>
        /// Converts a pattern list such as "AB*,C": ',' and '*' are kept, every other character
        /// becomes two hex digits.
        /// </summary>
        public static string MultiAsciiToHex(string asciiPatterns)
        {
            StringBuilder hex = new StringBuilder();
            foreach (char c in asciiPatterns)
            {
                hex.Append(c == ',' || c == '*' ? c.ToString() : ((byte)c).ToString("X2"));
            }
            return hex.ToString();
        }

        /// <summary>
        /// Mixes amount (0..1) of backColor into color.
        /// </summary>
        public static Color Blend(Color color, Color backColor, double amount)
        {
            byte a = (byte)(color.A * (1 - amount) + backColor.A * amount);
            byte r = (byte)(color.R * (1 - amount) + backColor.R * amount);
            byte g = (byte)(color.G * (1 - amount) + backColor.G * amount);
            byte b = (byte)(color.B * (1 - amount) + backColor.B * amount);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// First element of type T named childName below parent in the visual tree, or the first
        /// T when childName is empty.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
                    return found;
                T foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                    return foundChild;
            }
            return null;
        }

        /// <summary>
        /// Nearest ancestor of type T, through the logical tree (the visual tree where there is no
        /// logical parent), so the TabItem holding a tab's content is found.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(child);
            if (parent == null && child is Visual)
                parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;
            return parent as T ?? FindParent<T>(parent);
        }

        /// <summary>
        /// Renders the element at its current size and puts the picture on the clipboard.
        /// </summary>
        public static void CopyUIElementToClipboard(UIElement element)
        {
            double width = element.RenderSize.Width;
            double height = element.RenderSize.Height;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Default);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(element), null, new Rect(new Point(), new Size(width, height)));
            }
            bitmap.Render(visual);
            Clipboard.SetImage(bitmap);
        }
    }
}
