// Stand-in for the outside library DTMXGenerator (DataMatrix symbols for parameter barcodes).
// The data codewords (ASCII or Base256, with the Reader Programming codeword in front when asked)
// are built here; error correction and module placement hand on to ZXing.Net.
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using ZXing.Datamatrix.Encoder;

namespace DTMXGenerator
{
    public enum EncodingType
    {
        None,
        Binary
    }

    public class DataMatrix
    {
        private const int READER_PROGRAMMING = 234;
        private const int LATCH_TO_BASE256 = 231;
        private const int PAD = 129;

        /// <summary>Marks the symbol as a Reader Programming symbol (codeword 234 first).</summary>
        public bool IsProgrammingSymbol { get; set; }

        /// <summary>The symbol, one pixel per module, black on white.</summary>
        public Bitmap SymbolImage { get; private set; }

        public void Encode(string data, EncodingType encodingType)
        {
            EncodeBuffer(Encoding.GetEncoding(28591).GetBytes(data), encodingType);
        }

        public void EncodeBuffer(byte[] data, EncodingType encodingType)
        {
            var cw = new List<int>();
            if (IsProgrammingSymbol)
                cw.Add(READER_PROGRAMMING);
            if (encodingType == EncodingType.Binary)
            {
                cw.Add(LATCH_TO_BASE256);
                var field = new List<int>();
                if (data.Length <= 249)
                    field.Add(data.Length);
                else
                {
                    field.Add(data.Length / 250 + 249);
                    field.Add(data.Length % 250);
                }
                foreach (byte b in data)
                    field.Add(b);
                // Base256 codewords are randomised by their 1-based position in the stream.
                foreach (int v in field)
                {
                    int r = v + (149 * (cw.Count + 1)) % 255 + 1;
                    cw.Add(r <= 255 ? r : r - 256);
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (char.IsDigit((char)data[i]) && i + 1 < data.Length && char.IsDigit((char)data[i + 1]))
                    {
                        cw.Add(130 + (data[i] - '0') * 10 + (data[i + 1] - '0'));
                        i++;
                    }
                    else if (data[i] < 128)
                        cw.Add(data[i] + 1);
                    else
                    {
                        cw.Add(235);
                        cw.Add(data[i] - 127);
                    }
                }
            }

            SymbolInfo symbol = SymbolInfo.lookup(cw.Count, SymbolShapeHint.FORCE_SQUARE);
            int capacity = 0;
            for (int block = 1; block <= symbol.getInterleavedBlockCount(); block++)
                capacity += symbol.getDataLengthForInterleavedBlock(block);
            // The first pad is plain, later ones are randomised by position.
            if (cw.Count < capacity)
                cw.Add(PAD);
            while (cw.Count < capacity)
            {
                int r = PAD + (149 * (cw.Count + 1)) % 253 + 1;
                cw.Add(r <= 254 ? r : r - 254);
            }

            var text = new StringBuilder();
            foreach (int c in cw)
                text.Append((char)c);
            string codewords = ErrorCorrection.encodeECC200(text.ToString(), symbol);
            var placement = new DefaultPlacement(codewords, symbol.getSymbolDataWidth(), symbol.getSymbolDataHeight());
            placement.place();
            SymbolImage = Render(placement, symbol);
        }

        // Draws the data regions with their finder (solid left and bottom) and timing (dotted top
        // and right) edges.
        private static Bitmap Render(DefaultPlacement placement, SymbolInfo symbol)
        {
            var bmp = new Bitmap(symbol.getSymbolWidth(), symbol.getSymbolHeight());
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.White);
            int my = 0;
            for (int y = 0; y < symbol.getSymbolDataHeight(); y++)
            {
                if (y % symbol.matrixHeight == 0)
                {
                    for (int x = 0; x < bmp.Width; x++)
                        Set(bmp, x, my, x % 2 == 0);
                    my++;
                }
                int mx = 0;
                for (int x = 0; x < symbol.getSymbolDataWidth(); x++)
                {
                    if (x % symbol.matrixWidth == 0)
                        Set(bmp, mx++, my, true);
                    Set(bmp, mx++, my, placement.getBit(x, y));
                    if (x % symbol.matrixWidth == symbol.matrixWidth - 1)
                        Set(bmp, mx++, my, y % 2 == 0);
                }
                my++;
                if (y % symbol.matrixHeight == symbol.matrixHeight - 1)
                {
                    for (int x = 0; x < bmp.Width; x++)
                        Set(bmp, x, my, true);
                    my++;
                }
            }
            return bmp;
        }

        private static void Set(Bitmap bmp, int x, int y, bool black)
        {
            if (black)
                bmp.SetPixel(x, y, Color.Black);
        }
    }

    public static class DTMXGraphics
    {
        /// <summary>
        /// Scales each module to scaleFactor x scaleFactor pixels and adds a white border of
        /// borderSize pixels on every side.
        /// </summary>
        public static Bitmap SimpleResizeBmp(Bitmap source, int scaleFactor, int borderSize)
        {
            var bmp = new Bitmap(source.Width * scaleFactor + 2 * borderSize, source.Height * scaleFactor + 2 * borderSize);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                for (int y = 0; y < source.Height; y++)
                    for (int x = 0; x < source.Width; x++)
                        if (source.GetPixel(x, y).ToArgb() == Color.Black.ToArgb())
                            g.FillRectangle(Brushes.Black, borderSize + x * scaleFactor, borderSize + y * scaleFactor, scaleFactor, scaleFactor);
            }
            return bmp;
        }
    }
}
