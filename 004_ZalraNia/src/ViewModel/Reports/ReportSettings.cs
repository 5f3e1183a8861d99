/*
 * Holds the choices for one report: the tree node and customer, a date range, a last-test-only
 * flag and the test to print.
 */
using System;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel.Reports
{
    public class ReportSettings
    {
        public Tree Node { get; set; }

        public Tree Customer { get; set; }

        public bool IncludeLastTestOnly { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public Test Test { get; set; }
    }
}
