using ZalraNia.Model.Structure;

namespace ZalraNia.Helpers
{
    /// <summary>
    /// Texts built from the node tree.
    /// </summary>
    public static class StructureHelper
    {
        /// <summary>
        /// The node's place from the root down by names, e.g. "Customer / Building / Drill";
        /// empty without a node.
        /// </summary>
        public static string CreateLocalizationPath(Tree node)
        {
            if (node == null)
                return string.Empty;
            string path = node.Name;
            Tree parent = node.Parent;
            while (parent != null)
            {
                path = parent.Name + " / " + path;
                parent = parent.Parent;
            }
            return path;
        }
    }
}
