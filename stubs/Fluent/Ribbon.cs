// Stand-in for Fluent.Ribbon (assembly "Fluent"), which isn't served: the ribbon types the program
// uses, each a plain WPF control (a ribbon is a tab control, the backstage menu its first tab).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>A plain window.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// A tab control of RibbonTabItems; the Menu (a Backstage) is shown as the first tab, selected
    /// while the backstage is open.
    /// </summary>
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu", typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null, OnMenuChanged));

        private TabItem _menuTab;

        public UIElement Menu
        {
            get { return (UIElement)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ribbon ribbon = (Ribbon)d;
            if (ribbon._menuTab != null)
            {
                ribbon.Items.Remove(ribbon._menuTab);
                ribbon._menuTab.Content = null;
                ribbon._menuTab = null;
            }
            if (e.NewValue == null)
                return;
            ribbon._menuTab = new TabItem() { Content = e.NewValue };
            Backstage backstage = e.NewValue as Backstage;
            if (backstage != null)
            {
                ribbon._menuTab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Header") { Source = backstage });
                ribbon._menuTab.SetBinding(TabItem.IsSelectedProperty, new Binding("IsOpen") { Source = backstage, Mode = BindingMode.TwoWay });
            }
            ribbon.Items.Insert(0, ribbon._menuTab);
        }
    }

    /// <summary>The application menu: its content, with a header and an open state.</summary>
    public class Backstage : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Backstage), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(Backstage), new PropertyMetadata("File"));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }

    /// <summary>The backstage's tabs, listed on the left.</summary>
    public class BackstageTabControl : TabControl
    {
        public BackstageTabControl()
        {
            TabStripPlacement = Dock.Left;
        }
    }

    /// <summary>One backstage tab (Header, content, IsSelected).</summary>
    public class BackstageTabItem : TabItem
    {
    }

    /// <summary>One ribbon tab; its content is its groups, side by side.</summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel _groups = new StackPanel() { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = _groups;
        }

        public UIElementCollection Groups
        {
            get { return _groups.Children; }
        }
    }

    /// <summary>A group of ribbon buttons under a header.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
    }

    /// <summary>A plain button.</summary>
    public class Button : System.Windows.Controls.Button
    {
    }
}
