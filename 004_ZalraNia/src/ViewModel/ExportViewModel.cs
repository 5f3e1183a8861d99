/*
 * Builds a fixed list of four export entries: Node, NodeDescription, Tests and TestTypes. These
 * are filled from the column names that IDatabaseContext.GetDatabaseFiledsByType reports for the
 * types Tree, TreeValue, Test and ElectricalTest. Every entry and every field starts selected, and
 * the list is exposed through Tables for binding.
 */
using System.Collections.Generic;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.DatabaseEngine.Export;
using ZalraNia.Model.Structure;
using ZalraNia.Helpers.Tools;
using System.Data.SQLite;

namespace ZalraNia.ViewModel
{
    public class ExportViewModel : ModalViewModel
    {
        /// <summary>
        /// Filled once in the constructor; the order of entries is fixed by PrepareTablesData.
        /// </summary>
        private List<ExportLink> _tables;

        public List<ExportLink> Tables 
        { 
            get { return _tables; } 
            set 
            { 
                _tables = value;
                RaisePropertyChanged("Tables");
            }
        }

        /// <summary>
        /// _tables must be an empty new list before PrepareTablesData runs, because that method
        /// addresses entries by position.
        /// </summary>
        public ExportViewModel(IDatabaseContext context)
            : base()
        {
            _tables = new List<ExportLink>();
            PrepareTablesData(context);
        }

        #region Methods
        /// <summary>
        /// Each block adds one ExportLink and then fills the entry it just added by index 0 to 3.
        /// This works only because the list started empty and blocks run in this order. Adding or
        /// reordering a block means changing the indices too.
        /// </summary>
        private void PrepareTablesData(IDatabaseContext context)
        {
            #region Node table
            _tables.Add(new ExportLink() 
            {
                SourceName = "Node",
                IsSelected = true,
                Fields = new List<LinkRow>()
            });

            // Node entry columns come from the Tree type; every column starts selected.
            foreach (var item in context.GetDatabaseFiledsByType(typeof(Tree)))
            {
                Tables[0].Fields.Add(new LinkRow() { IsSelected = true, Name = item });
            }
            #endregion

            #region NodeDescription table
            _tables.Add(new ExportLink()
            {
                SourceName = "NodeDescription",
                IsSelected = true,
                Fields = new List<LinkRow>()
            });

            foreach (var item in context.GetDatabaseFiledsByType(typeof(TreeValue)))
            {
                Tables[1].Fields.Add(new LinkRow() { IsSelected = true, Name = item });
            }
            #endregion

            #region Tests table
            _tables.Add(new ExportLink()
            {
                SourceName = "Tests",
                IsSelected = true,
                Fields = new List<LinkRow>()
            });

            foreach (var item in context.GetDatabaseFiledsByType(typeof(Test)))
            {
                Tables[2].Fields.Add(new LinkRow() { IsSelected = true, Name = item });
            }
            #endregion

            #region TestTypes table
            _tables.Add(new ExportLink()
            {
                SourceName = "TestTypes",
                IsSelected = true,
                Fields = new List<LinkRow>()
            });

            // TestTypes entry columns come from ElectricalTest.
            foreach (var item in context.GetDatabaseFiledsByType(typeof(ElectricalTest)))
            {
                Tables[3].Fields.Add(new LinkRow() { IsSelected = true, Name = item });
            }
            #endregion
        }
        #endregion


    }
}
