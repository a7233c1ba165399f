/*
 * Keeps Minimum ≤ LowerValue ≤ UpperValue ≤ Maximum through dependency-property coercion, and
 * places the two thumbs and the highlighted band on a canvas from those values. Any change to any
 * of the four properties re-coerces both values and moves the thumbs. Thumb drags turn pixel
 * movement into value units through PixelsPerUnit, round the result to a whole number, and raise
 * RangeSliderValueChanged only when the coerced value actually moved. A resize also re-places the
 * thumbs, because their pixel positions depend on ActualWidth.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RFIDReaderTool.Controls {
    /// <summary>
    /// Slider with two thumbs selecting a whole-number range between Minimum and Maximum; the
    /// default range -128..0 covers the sbyte peak RSSI limits.
    /// </summary>
    public partial class RangeSlider : UserControl {
        public RangeSlider() {
            InitializeComponent();
        }

        public double Minimum {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Kept between Minimum and UpperValue.
        /// </summary>
        public double LowerValue {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        /// <summary>
        /// Kept between LowerValue and Maximum.
        /// </summary>
        public double UpperValue {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        #region Public properties

        /// <summary>
        /// Raised only when the user drags a thumb, after the value is set, so elements bound to
        /// LowerValue/UpperValue already show the new value; setting the values in code raises
        /// nothing.
        /// </summary>
        public event EventHandler RangeSliderValueChanged;

        #endregion
        //--------------------------------------------------------------
        #region Dependency properties
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(-128.0, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(0.0, OnRangeChanged));
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(-128.0, OnRangeChanged, CoerceLowerValue));
        public static readonly DependencyProperty UpperValueProperty =
            DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider),
                new UIPropertyMetadata(0.0, OnRangeChanged, CoerceUpperValue));

        /// <summary>
        /// Clamps into [Minimum, UpperValue]. For example, with Minimum -128 and UpperValue -40, a
        /// value of -20 becomes -40 and a value of -200 becomes -128.
        /// </summary>
        private static object CoerceLowerValue(DependencyObject d, object value) {
            RangeSlider s = (RangeSlider)d;
            return Math.Max(s.Minimum, Math.Min((double)value, s.UpperValue));
        }

        /// <summary>
        /// Clamps into [LowerValue, Maximum]. For example, with LowerValue -60 and Maximum 0, a
        /// value of -90 becomes -60.
        /// </summary>
        private static object CoerceUpperValue(DependencyObject d, object value) {
            RangeSlider s = (RangeSlider)d;
            return Math.Min(s.Maximum, Math.Max((double)value, s.LowerValue));
        }

        /// <summary>
        /// Registered for all four properties, because changing a bound or one value can leave the
        /// other value outside its range. For example, lowering Maximum from 0 to -50 while
        /// UpperValue is 0 re-coerces UpperValue to -50.
        /// </summary>
        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            RangeSlider s = (RangeSlider)d;
            s.CoerceValue(LowerValueProperty);
            s.CoerceValue(UpperValueProperty);
            s.UpdateThumbs();
        }
        #endregion
        //--------------------------------------------------------------
        #region Event handlers
        private void _this_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Thumb positions are in pixels scaled by ActualWidth, so they must be recomputed
            // after a resize.
            UpdateThumbs();
        }

        private void lowerThumb_DragDelta(object sender, DragDeltaEventArgs e) {
            double oldValue = LowerValue;
            // Dividing by PixelsPerUnit turns the pixel drag into value units, and rounding keeps
            // the value whole. With about 2.34 px per unit, a 10 px drag adds about 4.27, which
            // rounds to 4.
            LowerValue = Math.Round(LowerValue + e.HorizontalChange / PixelsPerUnit());
            // Compares against the coerced value, so a drag pushed against a limit, or one too
            // small to round to a new number, raises nothing.
            if (LowerValue != oldValue && RangeSliderValueChanged != null)
                RangeSliderValueChanged(this, EventArgs.Empty);
        }

        private void upperThumb_DragDelta(object sender, DragDeltaEventArgs e) {
            double oldValue = UpperValue;
            UpperValue = Math.Round(UpperValue + e.HorizontalChange / PixelsPerUnit());
            if (UpperValue != oldValue && RangeSliderValueChanged != null)
                RangeSliderValueChanged(this, EventArgs.Empty);
        }
        #endregion
        //--------------------------------------------------------------
        #region Private methods
        /// <summary>
        /// The lower thumb sits left of its value and the upper thumb right of it, so the two never
        /// cover each other.
        /// </summary>
        private double PixelsPerUnit() {
            // Both Math.Max(1, …) guards keep the scale positive before layout, when the control
            // is narrower than the thumbs, or when Maximum equals Minimum. For example, a width of
            // 316 with 8 px thumbs leaves 300 px, and a range of 128 gives about 2.34 px per unit.
            double width = Math.Max(1, ActualWidth - lowerThumb.Width - upperThumb.Width);
            return width / Math.Max(1, Maximum - Minimum);
        }

        private void UpdateThumbs() {
            double lowerX = (LowerValue - Minimum) * PixelsPerUnit();
            // Offsetting by the lower thumb's width puts the upper thumb to the right of its
            // value; when LowerValue equals UpperValue, the two thumbs just touch.
            double upperX = (UpperValue - Minimum) * PixelsPerUnit() + lowerThumb.Width;
            Canvas.SetLeft(lowerThumb, lowerX);
            Canvas.SetLeft(upperThumb, upperX);
            track.Width = Math.Max(0, ActualWidth);
            // The band runs from the lower thumb's right edge to the upper thumb's left edge;
            // Math.Max(0, …) prevents a negative width.
            Canvas.SetLeft(selectedRange, lowerX + lowerThumb.Width);
            selectedRange.Width = Math.Max(0, upperX - lowerX - lowerThumb.Width);
        }
        #endregion
    }
}
