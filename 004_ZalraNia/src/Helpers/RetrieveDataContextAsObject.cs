using System.Windows;
using System.Windows.Controls;

namespace ZalraNia.Helpers
{
    /// <summary>
    /// Finds the object a (context) menu item was opened for.
    /// </summary>
    public static class RetrieveDataContextAsObject
    {
        /// <summary>
        /// The element's DataContext; for a menu item of a context menu without its own one, the
        /// DataContext of the element the menu was opened on. Null for anything else.
        /// </summary>
        public static object RetrieveFromMenuItemContent(object content)
        {
            FrameworkElement element = content as FrameworkElement;
            if (element == null)
                return null;
            if (element.DataContext == null && element is MenuItem)
            {
                ContextMenu menu = ItemsControl.ItemsControlFromItemContainer(element) as ContextMenu;
                if (menu != null && menu.PlacementTarget is FrameworkElement)
                    return ((FrameworkElement)menu.PlacementTarget).DataContext;
            }
            return element.DataContext;
        }
    }
}
