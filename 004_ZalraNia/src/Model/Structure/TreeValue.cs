/*
 * A single key/value property of a Tree, linked through Parent mapped as TreeId; both Key and
 * Value raise change notifications through StructureBase. Tree reads the "Cycle" key for
 * ReTestDate and copies all pairs into DictionaryValues.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace ZalraNia.Model.Structure
{
    public class TreeValue : StructureBase
    {
        #region Constructor
        public TreeValue(){}
        #endregion

        #region Properties
        [Key]
        public long Id { get; set; }
        [Column("TreeId" )]
        public virtual Tree Parent { get; set; }
        private string _key;

        public string Key
        {
            get { return _key; }
            set 
            { 
                _key = value; 
                RaisePropertyChanged ("Key");
            }
        }
        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; 
            RaisePropertyChanged("Value");}
        }
        #endregion

    }
  
}
