using ZalraNia.Model.Structure;

namespace ZalraNia.Helpers
{
    /// <summary>
    /// Finds the node a (context) menu item was opened for.
    /// </summary>
    public static class RetrieveTreeObject
    {
        /// <summary>
        /// The node behind the menu item, or null when it isn't a node.
        /// </summary>
        public static Tree FromMenuItemContent(object content)
        {
            return RetrieveDataContextAsObject.RetrieveFromMenuItemContent(content) as Tree;
        }
    }
}
