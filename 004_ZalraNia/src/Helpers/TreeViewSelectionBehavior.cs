using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalraNia.Helpers
{
    /// <summary>
    /// Attached property that hands a TreeView's newly selected item to a command.
    /// </summary>
    public class TreeViewSelectionBehavior
    {
        public static readonly DependencyProperty SelectedItemChangedProperty =
              DependencyProperty.RegisterAttached("SelectedItemChanged", typeof(ICommand), typeof(TreeViewSelectionBehavior),
              new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedItemChangedPropertyChanged)));

        private static void SelectedItemChangedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var treeView = source as TreeView;
            // Removing first keeps a single subscription when one command replaces another; a null
            // value only unsubscribes.
            treeView.SelectedItemChanged -= OnSelectedItemChanged;
            if (e.NewValue != null)
                treeView.SelectedItemChanged += OnSelectedItemChanged;
        }

        private static void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The command is read when the event fires, so the latest attached value is the one
            // used.
            var command = GetSelectedItemChanged((DependencyObject)sender);
            // NewValue is null when the selection is cleared, and the command receives it as is.
            if (command != null && command.CanExecute(e.NewValue))
                command.Execute(e.NewValue);
        }

        public static void SetSelectedItemChanged(DependencyObject element, ICommand value)
        {
            element.SetValue(SelectedItemChangedProperty, value);
        }
        public static ICommand GetSelectedItemChanged(DependencyObject element)
        {
            return (ICommand)element.GetValue(SelectedItemChangedProperty);
        }
    }
}
