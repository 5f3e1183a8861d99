/*
 * One column of a Grid layout with its Name and Position. GridId holds the integer Grid.Id, not
 * Grid's text GridId, and pairs with the Grid navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure
{
    [Table("GridColumns")]
    public class GridColumn
    {
        public int Id { get; set; }
        [ForeignKey("Grid")]
        public int GridId { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
        public Grid Grid { get; set; }
    }
}
