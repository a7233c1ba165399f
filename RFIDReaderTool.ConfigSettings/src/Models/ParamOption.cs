/*
 * Option whose sort order is the ordinary string comparison of its Description.
 */
using System;

namespace RFIDReaderTool.ConfigSettings.Models
{
    public class ParamOption : IComparable
    {

        public string Description { get; set; }
        public string Id { get; set; }

        public int CompareTo(object obj)
        {
            ParamOption desc = (ParamOption)obj;
            return this.Description.CompareTo(desc.Description);
        }
    }
}
