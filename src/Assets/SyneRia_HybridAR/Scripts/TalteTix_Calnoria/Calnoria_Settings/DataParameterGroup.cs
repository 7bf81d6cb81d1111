using System.Xml.Serialization;

namespace TalteTix
{
    /// <summary>
    /// Parameter to group fields together in editor
    /// </summary>
    public class DataParameterGroup : DataParameter
    {
        /// <summary>
        /// Indicates whether the content of the parameter is shown.
        /// </summary>
        public bool ShowContent { get; set; }

        public bool ResetEnable { get; set; }

        public DataParameterGroup() { }

        public DataParameterGroup(string label, string name, string groupName = "", bool resetEnable = false) : base(label, name, true, groupName)
        {
            ResetEnable = resetEnable;
        }
    }
}
