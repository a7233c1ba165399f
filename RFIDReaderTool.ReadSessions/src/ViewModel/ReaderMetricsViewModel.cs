/*
 * Draws a 100 by 100 pie chart of how the reads of the reader in the public reader field split
 * across its antennas, and exposes the total read count. AntennaCountsPieChart builds a new Canvas
 * on each read, or an empty one while reader is null. drawPieChart goes through the counters a01
 * to a08 in order. Each slice's angle is its share of ReadsCount times 360, and each slice starts
 * where the one before it ended. The first slice starts at 0 degrees (the right edge) and they run
 * counterclockwise. Slice colours come from AntennaColorID entries 1 to 8. DrawSliceText places a
 * percentage label at each slice's middle angle.
 */
using RFIDReaderTool.Common.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public class ReaderMetricsViewModel : ViewModelBase
    {
        public IReader reader;

        public ReaderMetricsViewModel()
        {
        }

        public Canvas AntennaCountsPieChart
        {
            get
            {
                if (reader == null)
                {
                    return new Canvas();
                }

                return drawPieChart();
            }
        }

        public int TotalReadsCount
        {
            get
            {
                if (reader == null)
                {
                    return 0;
                }

                // Returns 0 while no reader is assigned; otherwise the reader's ReadsCount cast to
                // int.
                return (int)reader.ReadsCount;
            }
        }

        private Canvas drawPieChart()
        {
            var pieChart = new Canvas();

            pieChart.Width = 100;
            pieChart.Height = 100;

            Point center = new Point(pieChart.Width / 2, pieChart.Height / 2);

            Size radiusSize = new Size(pieChart.Width / 2, pieChart.Height / 2);

            pieChart.Children.Clear();

            // These defaults apply when there are no reads, giving one grey near-full disc; 359.9
            // rather than 360 keeps the arc's end point off its start point, which WPF would draw
            // as no arc at all.
            double sweepAngle = 359.9;
            // currAngle is the angle at which the slice's label is placed, not the slice's edge.
            double currAngle = 90;
            double degrees = 359.9;
            double rads = degrees * (Math.PI / 180);

            if (reader.ReadsCount > 0)
            {
                // Example: a01 = 30 of 120 reads gives 90 degrees, a label at 45 degrees, and an
                // arc end at (50 + cos 90 * 50, 50 - sin 90 * 50) = (50, 0), the top of the
                // circle.
                sweepAngle = (reader.a01 / (double)reader.ReadsCount) * 360;
                currAngle = sweepAngle / 2;
                degrees = sweepAngle;
                // If one antenna has every read, 360 is clipped to 359.9 for the reason given
                // above.
                if (degrees > 359.9) degrees = 359.9;
                rads = degrees * (Math.PI / 180);
            }

            // Angle 0 sits at the right-hand edge of the circle, (100, 50).
            var prevSliceEndPoint = new Point(pieChart.Width, pieChart.Height / 2);
            // The sine is negated because canvas y grows downward; this makes rising angles move
            // up the screen, which is counterclockwise.
            var nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            Path path;
            LineGeometry line;

            // The colour string is the AntennaColorID value in at least two hex digits, padded on
            // the right with '0' to eight, then read as #AARRGGBB; for example 0xFF becomes
            // #FF000000 and 0x12345678 stays #12345678.
            path = new Path
            {
                Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[1].ToString("X2").PadRight(8, '0'))
            };

            if (reader.ReadsCount == 0)
            {
                path.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFE8E8E8");
            }

            var pathFigure = new PathFigure
            {
                StartPoint = center
            };

            pathFigure.Segments.Add(new LineSegment(prevSliceEndPoint, true));
            // The first slice is built inline rather than through DrawSlice: a line from the
            // centre to the 0-degree point, then a counterclockwise arc, marked as the large arc
            // when over 180 degrees.
            pathFigure.Segments.Add(new ArcSegment(nextSliceEndPoint, radiusSize, degrees, degrees > 180, SweepDirection.Counterclockwise, true));

            var sliceGeometry = new PathGeometry();
            sliceGeometry.Figures.Add(pathFigure);
            path.Data = sliceGeometry;

            pieChart.Children.Add(path);

            // With no reads, a "0%" label is drawn in the centre of the grey disc and no further
            // slices are drawn.
            if (reader.ReadsCount == 0)
            {                
                TextBlock textBlock = DrawSliceText(reader.ReadsCount, center, radiusSize, currAngle, Brushes.White, true);
                pieChart.Children.Add(textBlock);
                return pieChart;
            }

            if(reader.a01 > 0)
            {
                // singleAntenna is true when this antenna holds every read, so the label reads
                // 100% and sits in the centre.
                TextBlock textBlock = DrawSliceText(reader.a01, center, radiusSize, currAngle, Brushes.White, (reader.a01 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            if (sweepAngle > 0 && reader.a02 > 0)
            {
                path = new Path();
                path.Stroke = Brushes.White;
                path.StrokeThickness = 0.1;
                line = new LineGeometry();

                line.StartPoint = center;
                line.EndPoint = prevSliceEndPoint;
                path.Data = line;
            }

            // Example continuing from a01 = 30 of 120: a02 = 60 gives 180 degrees, a label at 90 +
            // 90 = 180 degrees, and a cumulative end at 270 degrees.
            sweepAngle = (reader.a02 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            // Clipping the running total keeps the last slice's end point just short of its start
            // at 0 degrees when the shares add up to the full circle.
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            // The previous slice's end becomes this slice's start, so slices join with no gap or
            // overlap.
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            // An antenna with no reads adds 0 degrees, so its points are the same and it draws
            // neither a slice nor a label.
            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[2].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a02, center, radiusSize, currAngle, Brushes.White, (reader.a02 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            // The same steps repeat for antennas 3 to 8, each reading its own counter and the
            // AntennaColorID entry with the same index.
            sweepAngle = (reader.a03 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[3].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a03, center, radiusSize, currAngle, Brushes.White, (reader.a03 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            sweepAngle = (reader.a04 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[4].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a04, center, radiusSize, currAngle, Brushes.White, (reader.a04 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            sweepAngle = (reader.a05 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[5].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a05, center, radiusSize, currAngle, Brushes.White, (reader.a05 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            sweepAngle = (reader.a06 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[6].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a06, center, radiusSize, currAngle, Brushes.White, (reader.a06 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            sweepAngle = (reader.a07 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[7].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a07, center, radiusSize, currAngle, Brushes.White, (reader.a07 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            sweepAngle = (reader.a08 / (double)reader.ReadsCount) * 360;
            currAngle = degrees + (sweepAngle / 2);
            degrees += sweepAngle;
            if (degrees > 359.9) degrees = 359.9;
            rads = degrees * (Math.PI / 180);
            prevSliceEndPoint = nextSliceEndPoint;
            nextSliceEndPoint = new Point((Math.Cos(rads) * radiusSize.Width) + center.X, (Math.Sin(rads) * -radiusSize.Height) + center.Y);

            if (sweepAngle > 0)
            {
                SolidColorBrush brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#" + reader.AntennaColorID[8].ToString("X2").PadRight(8, '0'));
                path = DrawSlice(center, prevSliceEndPoint, nextSliceEndPoint, radiusSize, sweepAngle, brush);
                pieChart.Children.Add(path);
                TextBlock textBlock = DrawSliceText(reader.a08, center, radiusSize, currAngle, Brushes.White, (reader.a08 == reader.ReadsCount));
                pieChart.Children.Add(textBlock);
            }

            return pieChart;
        }

        /// <summary>
        /// Builds one filled wedge: a straight edge from the centre to prevPoint, then a
        /// counterclockwise arc to nextPoint. currentArc &gt; 180 tells WPF to take the longer of
        /// the two arcs through those points. currentArc is also passed as the arc's rotation,
        /// which has no effect while both radii are equal, as the 100 by 100 chart gives them.
        /// </summary>
        private Path DrawSlice(Point centerPoint, Point prevPoint, Point nextPoint, Size radiusSize, double currentArc, SolidColorBrush color)
        {
            var path = new Path
            {
                Fill = color,
            };

            var pathFigure = new PathFigure
            {
                StartPoint = centerPoint
            };

            pathFigure.Segments.Add(new LineSegment(prevPoint, true));
            pathFigure.Segments.Add(new ArcSegment(nextPoint, radiusSize, currentArc, currentArc > 180, SweepDirection.Counterclockwise, true));

            var sliceGeometry = new PathGeometry();
            sliceGeometry.Figures.Add(pathFigure);
            path.Data = sliceGeometry;
            return path;
        }

        /// <summary>
        /// Works out the label text first. A single antenna with reads gets "100%", a zero count
        /// gets "0%", and any other count gets its share of reader.ReadsCount rounded by "N0"; for
        /// example 30 of 120 gives "25%". The label goes half a radius out from the centre along
        /// the given angle.
        /// </summary>
        private TextBlock DrawSliceText(uint count, Point centerPoint, Size radiusSize, double degrees, SolidColorBrush color, bool singleAntenna)
        {
            string percentString = string.Empty;
            double percentValue = 0;

            if (singleAntenna && count != 0)
            {
                percentString = "100%";
            }
            else if (count == 0)
            {
                percentString = "0%";
            }
            else
            {
                // This uses the reader field directly, so the method relies on reader being set,
                // as the chart getter checks before drawing.
                percentValue = ((double)count / (double)reader.ReadsCount) * 100;
                percentString = percentValue.ToString("N0") + "%";
            }

            double rads = degrees * (Math.PI / 180);
            double x = (Math.Cos(rads) * radiusSize.Width) / 2;
            double y = (Math.Sin(rads) * -radiusSize.Height) / 2;

            // Shifting left by 3 pixels per character roughly centres the text, e.g. "25%" moves 9
            // pixels left; the 9-pixel upward shift roughly centres the 16-pixel-high block.
            double offset = percentString.Length * 3.0;

            if (singleAntenna)
            {
                x = 0;
                y = 0;
            }

            x = x + centerPoint.X;
            y = y + centerPoint.Y;
            TextBlock text = new TextBlock
            {
                Height = 16,
                Text = percentString,
                Foreground = color,
                Background = Brushes.Transparent
            };

            Canvas.SetLeft(text, x - offset);
            Canvas.SetTop(text, y - 9);
            return text;
        }

        private Path DrawSliceOutline(Point centerPoint, Point prevPoint, SolidColorBrush color)
        {
            var path = new Path();

            path.Stroke = color;
            path.StrokeThickness = 0.1;
            LineGeometry line = new LineGeometry();

            line.StartPoint = centerPoint;
            line.EndPoint = prevPoint;

            return path;
        }
    }
}
