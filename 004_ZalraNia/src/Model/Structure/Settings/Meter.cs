/*
 * A test meter from the Meters table with serial number, type, name, a cycle in months and its
 * last test date. Each settable field raises its own change notification through StructureBase.
 * RetestDate is computed from TestDate and Cycle.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZalraNia.Model.Structure.Settings
{
    [Table("Meters")]
    public class Meter : StructureBase
    {
        #region Constructor
        public Meter()
        {
            // Cycle is counted in months and starts at 12.
            Cycle = 12;
        }
        #endregion

        #region Properties

        [Key]
        public long Id { get; set; }
        private string _serialNo;
        public string SerialNo
        {
            get { return _serialNo; }
            set
            {
                _serialNo = value;
                RaisePropertyChanged("SerialNo");
            }
        }
        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }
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
        private int _cycle;
        public int Cycle
        {
            get { return _cycle; }
            set
            {
                _cycle = value;
                RaisePropertyChanged("Cycle");
            }
        }
        private DateTime? _testDate;
        public DateTime? TestDate
        {
            get { return _testDate; }
            set
            {
                _testDate = value;
                RaisePropertyChanged("TestDate");
            }
        }
        /// <summary>
        /// Returns TestDate plus Cycle months, or null when there is no TestDate.
        /// DateTime.AddMonths clamps the day, so a test on the 31st with Cycle 1 lands on the last
        /// day of a shorter month. Changing TestDate or Cycle raises only their own notification.
        /// Assigning RetestDate stores nothing and only raises RetestDate's notification.
        /// </summary>
        public DateTime? RetestDate
        {
            get
            {
                if (TestDate.HasValue)
                    return TestDate.Value.AddMonths(Cycle);
                return null;
            }
            set
            {
                RaisePropertyChanged("RetestDate");
            }
        }
        #endregion
    }
}
