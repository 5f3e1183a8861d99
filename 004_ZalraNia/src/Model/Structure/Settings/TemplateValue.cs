/*
 * One key/value entry of a Template, which can be marked required; IsRequired starts false, and
 * the owning Template is reached through the navigation mapped as TemplateId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure.Settings
{
    [Table("TemplateValue")]
    public class TemplateValue
    {
        #region Constructor
        public TemplateValue()
        {
            IsRequired = false;
        }
        #endregion

        #region Properties

        [Key]
        public long Id { get; set; }
        public string Key { get; set; }
        public bool IsRequired { get; set; }
        public string Value { get; set; }
        [Column("TemplateId")]
        public virtual Template Template { get; set; }
        #endregion
    }
}
