/*
 * Holds one node of a parameter tree: its own Parameters plus named Subgroups, which ParamCategory
 * walks recursively to index every parameter.
 */
using System.Collections.Generic;

namespace RFIDReaderTool.ConfigSettings.Models
{
    /// <summary>
    /// This class specifies group element
    /// </summary>
    public class Group
    {
        public string Name { get; set; } = "";
        public string Title { get; set; }
        public string Desc { get; set; }

        public bool Visible { get; set; } = true;
        public string UIType { get; set; } = "";

        public Dictionary<string, Group> Subgroups = new Dictionary<string, Group>();
        public List<Parameter> Parameters = new List<Parameter>();

        public Group()
        {   
        }

        /// <summary>
        /// Returns Name, so anything that formats a Group as text shows its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }
}
