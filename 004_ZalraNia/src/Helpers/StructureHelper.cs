using ZalraNia.Model.Structure;

namespace ZalraNia.Helpers
{
    /// <summary>
    /// Texts built from the node tree.
    /// </summary>
    public static class StructureHelper
    {
        /// <summary>
        /// The node's place from the root down (Tree.Localization, e.g. "Site/Room/Drill"); empty
        /// without a node.
        /// </summary>
        public static string CreateLocalizationPath(Tree node)
        {
            return node == null ? string.Empty : node.Localization;
        }
    }
}
