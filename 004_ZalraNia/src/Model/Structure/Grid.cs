/*
 * Stores a named grid layout in the Grids table; GridId is its text name and ColumnList holds its
 * GridColumn rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure
{
    [Table("Grids")]
    public class Grid
    {
        public int Id { get; set; }
        public string GridId { get; set; }
        public List<GridColumn> ColumnList { get; set; }
    }
}
