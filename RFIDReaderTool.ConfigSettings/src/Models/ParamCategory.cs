/*
 * Flattens a Group tree into a lookup of parameters by AttribID. LoadParams walks MainGroup
 * depth-first, taking each group's own Parameters before its Subgroups, and GetParameters returns
 * a new list of what was indexed.
 */
using System.Collections.Generic;
using System.Linq;

namespace RFIDReaderTool.ConfigSettings.Models
{
    /// <summary>
    /// This class wraps Parameters 
    /// </summary>
    public class ParamCategory
    {
        private Group mainGroup = new Group();

        public Group MainGroup
        {
            get { return mainGroup; }
            set { mainGroup = value; }
        }

        public Dictionary<int, Parameter> AllParams = new Dictionary<int, Parameter>();

        public void LoadParams()
        {
            // Clearing first lets LoadParams run again after MainGroup changes without
            // duplicate-key errors.
            AllParams.Clear();
            ProcessParamGroup(mainGroup);
        }

        public List<Parameter> GetParameters()
        {
            return AllParams.Values.ToList();
        }

        private void ProcessParamGroup(Group grp)
        {
            foreach (var param in grp.Parameters)
            {
                // Add throws on an AttribID that repeats anywhere in the tree, which stops the
                // walk and leaves AllParams partly filled.
                AllParams.Add(param.AttribID, param);
            }

            foreach (var gp in grp.Subgroups)
            {
                ProcessParamGroup(gp.Value);
            }
        }
    }
}
