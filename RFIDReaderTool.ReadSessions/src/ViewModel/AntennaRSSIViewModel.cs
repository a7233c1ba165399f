/*
 * Builds a small WPF chart of recent signal strength for one tag on one antenna, drawn as vertical
 * bars. The AntennaRSSIChart getter calls drawChart on every read, so each read builds a new
 * Canvas, and any exception gives an empty one. The caller must set antenna and selectedTagID
 * first; until a tag ID is set, a connected antenna is given and the reader has tags, only a grey
 * background is returned. Tag reads from the last 2.5 seconds become bars: position shows when the
 * tag was seen, height shows its PeakRSSI.
 */
using RFIDReaderTool.Common.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public class AntennaRSSIViewModel
    {
        public FxReaderAntenna antenna;
        public string selectedTagID = string.Empty;

        public AntennaRSSIViewModel()
        {
        }
        public Canvas AntennaRSSIChart
        {
            get
            {

                try
                {
                    return drawChart();
                }
                catch
                {
                    return new Canvas();
                }
            }
        }

        private Canvas drawChart()
        {
            Canvas canvas = new Canvas();

            canvas.Width = 76;
            canvas.Height = 36;

            Brush brush = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFE8E8E8");

            Rectangle rectangle = new Rectangle()
            {
                Fill = brush,
                Width = canvas.Width,
                Height = canvas.Height
            };

            canvas.Children.Add(rectangle);

            if (string.IsNullOrWhiteSpace(selectedTagID) ||
                antenna == null ||
                antenna.Connected == false ||
                antenna.Reader.Tags.Length == 0)
            {
                return canvas;
            }

            // Once there is data to plot, the grey background rectangle is removed, so a chart
            // with bars has no fill behind them.
            canvas.Children.Clear();

            TimeSpan timeWindow = new TimeSpan(0, 0, 0, 2, 500);

            // The reader's DateTimeOffset is taken off the current UTC time so that "now" is on
            // the same clock as the tags' UTC last-seen timestamps.
            DateTime now = DateTime.Now.ToUniversalTime() - antenna.Reader.DateTimeOffset;
            long minLastSeenticks = (now - timeWindow).Ticks;

            rfid.api.TagData[] tags;

            try
            {
                // Only reads of the selected tag on this antenna that were seen inside the window
                // are kept; if the query throws, the chart is drawn with no bars.
                tags = antenna.Reader.Tags.Where(t => t.AntennaID == antenna.Index &&
                                               t.TagID == selectedTagID &&
                                               (t.SeenTime.UTCTime.LastSeenTimeStamp.Ticks >= minLastSeenticks)).ToArray();
            }
            catch
            {
                tags = new rfid.api.TagData[0];
            }

            for (int i = 0; i < tags.Length; i++)
            {
                int value = 0;

                int minRSSI = 48;
                int maxRSSI = 60;

                // Bar height uses a scale of canvas.Height / maxRSSI = 36/60 = 0.6 pixel per unit;
                // for example, PeakRSSI -70 gives (128 - 70 - 48) * 0.6 = 6 pixels.
                value = (int)(((128 + tags[i].PeakRSSI - minRSSI) * (canvas.Height / (maxRSSI))));

                double x = 0;
                // A read seen at the start of the window lands at x = 0 and one seen "now" at x =
                // 76; a read 1.25 s into the 2.5 s window gives 76 * 0.5 = 38.
                x = (double)(canvas.Width * (tags[i].SeenTime.UTCTime.LastSeenTimeStamp.Ticks - minLastSeenticks) / timeWindow.Ticks);

                Path path = new Path();
                path.Stroke = antenna.Color;
                path.StrokeThickness = 2;
                LineGeometry line = new LineGeometry();

                line.StartPoint = new Point(x, canvas.Height);
                line.EndPoint = new Point(x, canvas.Height - value);
                path.Data = line;
                canvas.Children.Add(path);
            }

            return canvas;
        }

    }
}
