/*
 * Lets a DataGrid's columns be bound from an ObservableCollection<DataGridColumn> through an
 * attached property. Each time the property gets a new value, the grid's columns are cleared. For
 * a DataGridCustom, each column's DisplayIndex is then taken from the saved grid layout. The
 * collection's columns are added in DisplayIndex order through the application dispatcher. A
 * CollectionChanged handler then copies later adds, moves, removes, replaces and resets from the
 * collection onto the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZalraNia.Helpers
{
    public class DataGridColumnsBehavior
    {
        /// <summary>
        /// The default is null, and BindableColumnsPropertyChanged runs whenever a new collection
        /// is assigned through SetBindableColumns or a XAML binding.
        /// </summary>
        public static readonly DependencyProperty BindableColumnsProperty =
              DependencyProperty.RegisterAttached("BindableColumns", typeof(ObservableCollection<DataGridColumn>), typeof(DataGridColumnsBehavior),
              new UIPropertyMetadata(null, new PropertyChangedCallback(BindableColumnsPropertyChanged)));

        /// <summary>
        /// One lock object is shared by every grid using this behavior, so the dispatcher column
        /// fills from separate calls never overlap.
        /// </summary>
        private static object _syncRoot = new object();

        /// <summary>
        /// The source is used as a DataGrid throughout; the collection's columns are moved into
        /// that grid's Columns collection.
        /// </summary>
        private static void BindableColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = source as DataGrid;

            try
            {
                dataGrid.Columns.Clear();
            }
            catch
            {
                dataGrid.Columns.Clear();
            }
            // Clearing comes before this check, so setting the property to null, or to any other
            // type, leaves the grid with no columns.
            var columns = e.NewValue as ObservableCollection<DataGridColumn>;
            if (columns == null)
            {
                return;
            }

            try
            {
                // Any exception while applying the saved layout is swallowed, so the columns are
                // still added using whatever DisplayIndex values they already had.
                OrderColumns(dataGrid, columns);
            }
            catch { }

            lock (_syncRoot)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The initial fill follows DisplayIndex, not collection order; for example,
                    // columns A(2), B(0), C(1) are added as B, C, A.
                    foreach (var column in columns.OrderBy(x=>x.DisplayIndex))
                    {
                        try
                        {
                            dataGrid.Columns.Add(column);
                        }
                        catch
                        {
                            //dispatcher thread errors
                        }
                    }
                }));


            // The handler captures this grid and runs on whichever thread raises the event. Unlike
            // the initial fill, later changes are applied without sorting by DisplayIndex.
            columns.CollectionChanged += (sender, e2) =>
            {
                var changed = e2 as System.Collections.Specialized.NotifyCollectionChangedEventArgs;
                // ObservableCollection.Clear raises Reset with NewItems null, so in that case the
                // grid simply ends up empty.
                if (changed.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    dataGrid.Columns.Clear();
                    if (changed.NewItems != null)
                        foreach (DataGridColumn column in changed.NewItems)
                        {
                            dataGrid.Columns.Add(column);
                        }
                }
                else if (changed.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    foreach (DataGridColumn column in changed.NewItems)
                    {
                        dataGrid.Columns.Add(column);
                    }
                }
                else if (changed.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
                {
                    // The move uses the collection's indices, so it relies on the grid's column
                    // positions matching the collection's positions.
                    dataGrid.Columns.Move(changed.OldStartingIndex, changed.NewStartingIndex);
                }
                else if (changed.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    foreach (DataGridColumn column in changed.OldItems)
                    {
                        dataGrid.Columns.Remove(column);
                    }
                }
                else if (changed.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                {
                    // Only the first new item is applied, at NewStartingIndex.
                    dataGrid.Columns[changed.NewStartingIndex] = (changed.NewItems[0] as DataGridColumn);
                }
            };
        }

        public static void SetBindableColumns(DependencyObject element, ObservableCollection<DataGridColumn> value)
        {
            element.SetValue(BindableColumnsProperty, value);
        }
        public static ObservableCollection<DataGridColumn> GetBindableColumns(DependencyObject element)
        {
            return (ObservableCollection<DataGridColumn>)element.GetValue(BindableColumnsProperty);
        }

        /// <summary>
        /// Only a DataGridCustom is handled; its Name is used to look up a saved grid layout. Each
        /// column is cast to DataGridTextColumnCustom and gets the Position of the saved entry with
        /// the same Name. A column with no saved entry makes FirstOrDefault return null, and the
        /// resulting exception stops the loop; the caller catches it, so the remaining columns keep
        /// their current DisplayIndex.
        /// </summary>
        private static void OrderColumns(DataGrid dataGrid, ObservableCollection<DataGridColumn> columns)
        {
            if (!(dataGrid is View.Controls.DataGridCustom))
                return;

            var temp = dataGrid as View.Controls.DataGridCustom;
            var grid =ZalraNia.Model.SettingsProvider.ZalraNiaSettings.GetContext().GetGridWithColumns( temp.Name);

            // Without a saved layout, every DisplayIndex is left unchanged.
            if (grid == null || grid.ColumnList == null)
                return;

            for (int i = 0; i < columns.Count; i++)
            {
                var temp2 = columns[i] as View.Controls.DataGridTextColumnCustom;
                temp2.DisplayIndex = grid.ColumnList.FirstOrDefault(x => x.Name == temp2.Name).Position;
            }
        }
    }
}
