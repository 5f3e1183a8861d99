/*
 * One key and text value pair, stored as a row of the Settings table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure.Settings
{
    [Table("Settings")]
    public class Setting
    {
        [Key]
        public long Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
