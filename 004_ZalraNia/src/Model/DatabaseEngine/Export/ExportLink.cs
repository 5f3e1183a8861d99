using System.Collections.Generic;
using ZalraNia.ViewModel;

namespace ZalraNia.Model.DatabaseEngine.Export
{
    /// <summary>
    /// One exportable table (SourceName = an ExcellExporter.TableName) and its fields, each with
    /// the check box that selects it for the export.
    /// </summary>
    public class ExportLink : ObservableObject
    {
        private bool _isSelected;

        public string SourceName { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public List<LinkRow> Fields { get; set; }
    }

    /// <summary>
    /// One field of an exported table.
    /// </summary>
    public class LinkRow : ObservableObject
    {
        private bool _isSelected;

        public string Name { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
