/*
 * Keeps a bindable List<Tree> filled with the data items of the rows that are currently selected.
 * On every selection change the handler clears the list held in MultiSelectionList and re-adds
 * each selected item. A bound view model therefore sees the same list object change in place
 * rather than receiving a new list.
 */
using ZalraNia.Model.Structure;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZalraNia.View.Controls
{
    public class MuliSelectionListView : ListView
    {
        /// <summary>
        /// The default list object is created once in the metadata and is shared by every instance
        /// that has no value of its own.
        /// </summary>
        public static readonly DependencyProperty MultiSelectionListProperty = DependencyProperty.Register("MultiSelectionList", typeof(List<Tree>), typeof(MuliSelectionListView), new UIPropertyMetadata(new List<Tree>(), OnMultiSelectionRequest));

        public MuliSelectionListView() : base()
        {
            base.SelectionChanged += MuliSelectionListView_SelectionChanged;
        }

        private void MuliSelectionListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MultiSelectionList != null)
            {
                MultiSelectionList.Clear();
                foreach (var item in this.Items)
                {
                    // An item with no generated container, as when it is virtualized off screen,
                    // is skipped even if it is selected; a container whose DataContext is not a
                    // Tree adds null.
                    var listViewItem = this.ItemContainerGenerator.ContainerFromItem(item);
                    if (listViewItem != null)
                        if ((listViewItem as ListViewItem).IsSelected)
                        {
                            MultiSelectionList.Add((listViewItem as ListViewItem).DataContext as Tree);
                        }
                }
            }
        }

        private static void OnMultiSelectionRequest(DependencyObject content, DependencyPropertyChangedEventArgs e)
        {
            if (content is MuliSelectionListView)
            {
                (content as MuliSelectionListView).MultiSelectionList = e.NewValue as List<Tree>;
            }
        }

        public List<Tree> MultiSelectionList
        {
            get
            {
                return (List<Tree>)this.GetValue(MultiSelectionListProperty);
            }
            set { this.SetValue(MultiSelectionListProperty, value); }
        }
    }
}
