using rfid.api;
using RFIDReaderTool.Common.Model;
using System;

namespace RFIDReaderTool.Common.Interface
{
    /// <summary>
    /// Reader Action classes
    /// </summary>
    public interface IActions
    {
        /// <summary>
        /// Inventory Attribute
        /// </summary>
        Inventory Inventory { get; }
        /// <summary>
        /// RFSurvey Attribute
        /// </summary>
        RFSurvey RFSurvey { get; }
        /// <summary>
        /// Tag_Access Attribute
        /// </summary>
        TagAccess TagAccess { get; }
        /// <summary>
        /// PreFilters Attribute
        /// </summary>
        PreFilters PreFilters { get; }
        /// <summary>
        /// TagLocationing Attribute
        /// </summary>
        TagLocationing TagLocationing { get; }

        /// <summary>
        /// Get-only like the other action properties: the implementer supplies the object and
        /// callers cannot replace it.
        /// </summary>
        BrandIDCheck BrandIdChk { get; }

        /// <summary>
        /// To get latest tag data
        /// </summary>
        TagData[] GetReadTags(int numberOfTags);

        RFSurveyData GetRFSurvey();

        RFSurveyData[] GetRFSurveyData(int dataCount);


        bool PurgeTags();

        void DeleteAllPrefilters();

        void GetstationaryTags();
    }
}
