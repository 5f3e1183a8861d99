/*
 * Saves the user's column order for a data grid. After each column reorder, a thread-pool task
 * opens a database context and finds the stored Grid whose id is the control's Name, creating it
 * from the current columns when it is absent. It then copies each DataGridTextColumnCustom's
 * DisplayIndex into the stored column of the same Name, saves, and disposes the context. Reads of
 * control properties go back to the UI thread through Dispatcher.Invoke.
 */
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Grid = ZalraNia.Model.Structure.Grid;

namespace ZalraNia.View.Controls
{
    public class DataGridCustom : DataGrid
    {
        public string GridId { get; set; }

        public DataGridCustom()
        {
            this.ColumnReordered += columnReordered;
        }

        private async void columnReordered(object sender, DataGridColumnEventArgs e)
        {
            // Because the handler is async void, the reorder event returns at once and the save
            // finishes later on a pool thread.
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (sender is DataGridCustom)
                {
                    var dataGridCustom = sender as DataGridCustom;
                    IDatabaseContext databaseContext = ZalraNiaSettings.GetContext();
                    Grid grid = null;
                    var dataGridCustomName = string.Empty;
                    // Name is a dependency property of the control and must be read on the
                    // control's own thread, so the task waits on Invoke.
                    this.Dispatcher.Invoke(new Action(() => dataGridCustomName = dataGridCustom.Name));
                    grid = databaseContext.GetGridWithColumns(dataGridCustomName);
                    // On the first reorder for this grid, this stores every column at its
                    // collection index and saves it. Only DataGridTextColumnCustom columns are
                    // stored.
                    if (grid == null)
                    {
                        grid = new Grid();
                        grid.ColumnList = new List<GridColumn>();
                        grid.GridId = dataGridCustomName;
                        var i = 0;
                        foreach (DataGridColumn column in dataGridCustom.Columns)
                        {
                            var item = column as DataGridTextColumnCustom;
                            if (item != null)
                                grid.ColumnList.Add(new GridColumn { Name = item.Name, Position = i });
                            // i counts every column, so stored positions are collection indices
                            // even where columns of other types sit between them.
                            i++;
                        }
                        (databaseContext as ZalraNiaContext).Grids.Add(grid);
                        databaseContext.ApplyChanges();
                    }

                    // Example: with columns A, B and C, and C dragged to the front, DisplayIndex
                    // gives C = 0, A = 1, B = 2, and those values replace the stored positions.
                    for (int i = 0; i < dataGridCustom.Columns.Count; i++)
                    {
                        if (dataGridCustom.Columns[i] is DataGridTextColumnCustom)
                        {
                            var dataGridColumn = dataGridCustom.Columns[i] as DataGridTextColumnCustom;
                            // A column that has no stored entry, such as one added after the grid
                            // was first saved, is not added here and keeps no position.
                            var existedColumn = grid.ColumnList.FirstOrDefault(x => x.Name == dataGridColumn.Name);
                            if (existedColumn != null)
                            {
                                int displayIndex = 0;
                                this.Dispatcher.Invoke(new Action(() => displayIndex = dataGridColumn.DisplayIndex));
                                existedColumn.Position = displayIndex;
                            }
                        }
                    }
                    databaseContext.ApplyChanges();
                    databaseContext.Dispose();
                }
            });
        }
    }
}
