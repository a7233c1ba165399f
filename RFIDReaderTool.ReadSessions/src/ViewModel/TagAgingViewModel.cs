/*
 * Edits the tag aging settings as a staged copy of Globals.Settings. The constructor loads the
 * three values straight into the fields. ResetValues reloads them through the properties so bound
 * controls refresh. ApplyValues writes them back only when the duration is positive.
 */
using System.Windows.Media;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;

namespace RFIDReaderTool.ReadSessions.ViewModel
{
    public class TagAgingViewModel : ViewModelBase
    {
        private double _agingDuration;
        private Brush _agingColor;
        private bool _enableAging;

        public TagAgingViewModel()
        {
            InitializeViewModel();
        }

        /// <summary>
        /// Sets the fields directly, so no change notices are raised; after construction, use
        /// ResetValues to reload values into bound controls.
        /// </summary>
        public void InitializeViewModel()
        {
            _enableAging = Globals.Settings.EnableAging;
            _agingDuration = Globals.Settings.AgingDuration;
            _agingColor = Globals.Settings.AgingColor;
        }

        public void ResetValues()
        {
            EnableAging = Globals.Settings.EnableAging;
            AgingDuration = Globals.Settings.AgingDuration;
            AgingColor = Globals.Settings.AgingColor;
        }

        public void ApplyValues()
        {
            // With a duration of 0 or less nothing is written, including the EnableAging and
            // colour edits; the staged values stay in this view model.
            if (AgingDuration > 0)
            {
                Globals.Settings.EnableAging = EnableAging;
                Globals.Settings.AgingDuration = AgingDuration;
                Globals.Settings.AgingColor = AgingColor;
            }
        }

        public double AgingDuration
        {
            get
            {
                return _agingDuration;
            }
            set
            {
                _agingDuration = value;
                this.RaisePropertyChanged("AgingDuration");
            }
        }
        public Brush AgingColor
        {
            get
            {
                return _agingColor;
            }
            set
            {
                _agingColor = value;
                this.RaisePropertyChanged("AgingColor");
            }
        }

        public bool EnableAging
        {
            get
            {
                return _enableAging;
            }
            set
            {
                _enableAging = value;
                this.RaisePropertyChanged("EnableAging");
            }
        }
    }
}
