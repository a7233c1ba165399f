/*
 * Option whose sort order comes from a number embedded in its Description.
 */
using System;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class LinkProfileParamOption : IComparable
    {

        public string Description { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// Sorts by the integer that follows the first four characters of the text before the first
        /// colon, so "Prof12: x" sorts after "Prof7: y"; text of another shape throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            int profile1 = int.Parse(Description.Split(':')[0].Substring(4));
            int profile2 = int.Parse(((LinkProfileParamOption)obj).Description.Split(':')[0].Substring(4));

            return profile1.CompareTo(profile2);
        }

    }
}
