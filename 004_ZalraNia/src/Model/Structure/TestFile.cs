/*
 * A file entry of an ElectricalTest, holding its Localization text and linked back through Parent,
 * mapped as ElectricalTestId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure
{
    public class TestFile
    {
        #region Properties

        public long Id { get; set; }

        public string Localization { get; set; }
        [Column("ElectricalTestId")]
        public virtual ElectricalTest Parent { get; set; }
        #endregion
    }
}
