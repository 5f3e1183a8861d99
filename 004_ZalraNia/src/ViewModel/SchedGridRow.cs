/*
 * Holds a customer identifier string and a Tree value as one row.
 */
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.Structure;
using System.Xml.Serialization;

namespace ZalraNia.ViewModel
{
    public class SchedGridRow
    {
        public string CustomerId { get; set; }

        public Tree Device { get; set; }
    }
}
