/*
 * Adapts an rfid.api.RFIDReader to the IActions interface by forwarding each property and call to
 * the reader's Actions object. It keeps only the reader reference given to the constructor and
 * reads reader.Actions afresh on each access, so nothing is cached here.
 */
using RFIDReaderTool.Common.Interface;

namespace RFIDReaderTool.Common.Model
{
    public class FxActionsModel : IActions
    {
        rfid.api.RFIDReader reader;

        public FxActionsModel(rfid.api.RFIDReader reader)
        {
            this.reader = reader;
        }

        public rfid.api.Inventory Inventory => reader.Actions.Inventory;

        public rfid.api.RFSurvey RFSurvey => reader.Actions.RFSurvey;

        public rfid.api.TagAccess TagAccess => reader.Actions.TagAccess;

        public rfid.api.PreFilters PreFilters => reader.Actions.PreFilters;

        public rfid.api.TagLocationing TagLocationing => reader.Actions.TagLocationing;

        public rfid.api.BrandIDCheck BrandIdChk => reader.Actions.BrandIdChk;

        public rfid.api.TagData[] GetReadTags(int numberOfTags)
        {
            return reader.Actions.GetReadTags(numberOfTags);
        }

        public rfid.api.RFSurveyData GetRFSurvey()
        {
            return reader.Actions.GetRFSurvey();
        }

        public rfid.api.RFSurveyData[] GetRFSurveyData(int dataCount)
        {
            return reader.Actions.GetRFSurveyData(dataCount);
        }

        public bool PurgeTags()
        {
            return reader.Actions.PurgeTags();
        }

        /// <summary>
        /// Clears the pre-filters through reader.Actions.PreFilters, which is also what the
        /// PreFilters property returns.
        /// </summary>
        public void DeleteAllPrefilters()
        {
            reader.Actions.PreFilters.DeleteAll();
        }

        public void GetstationaryTags()
        {
            reader.Actions.GetstationaryTags();
        }
    }
}
