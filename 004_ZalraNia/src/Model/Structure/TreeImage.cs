/*
 * An image entry of a Tree, holding its Localization text and linked back through Parent, mapped
 * as TreeId.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace ZalraNia.Model.Structure
{
    public class TreeImage 
    {
        
       #region Properties

        public long Id { get; set; }

        public string Localization { get; set; }
        [Column("TreeId")]
        public virtual Tree Parent { get; set; }
        #endregion

    }
  
}
