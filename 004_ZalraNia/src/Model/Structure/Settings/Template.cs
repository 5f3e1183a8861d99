/*
 * A template from the Template table describing a named set of TemplateValue entries, with an
 * object type, template type, icon id and visibility flags. Name, Description and Values notify on
 * change through StructureBase; the flags and ids do not.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure.Settings
{
    [Table("Template")]
    public class Template : StructureBase
    {
        #region Constructor
        public Template()
        {
            Values = new ObservableCollection<TemplateValue>();
            // A new template is named after TreeType.UserDefined and starts not new, not default
            // and not hidden, with ObjectType.Other and an empty Values collection.
            Name = TreeType.UserDefined.ToString();
            IsNew = false;
            IsDefault = false;
            ObjectType = ObjectType.Other;
            IsHidden = false;
        }
        #endregion

        #region Properties

        public bool IsNew { get; set; }
        public bool IsDefault { get; set; }
        public bool IsHidden { get; set; }
        public ObjectType ObjectType { get; set; }
        [Key]
        public long Id { get; set; }
        public TemplateType Type { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        public int IconId { get; set; }
        private ObservableCollection<TemplateValue> _values;
        public virtual ObservableCollection<TemplateValue> Values
        {
            get { return _values; }
            // Replacing the whole collection raises "Values"; adding or removing items inside it
            // does not pass through this setter.
            set
            {
                _values = value;
                RaisePropertyChanged("Values");
            }
        }
        #endregion
    }
}
