/*
 * A test run on a Tree node, with date, evaluation, optional inspector and meter ids, and its
 * ElectricalTests. Meter and Inspector load on demand. When the backing field is null and a
 * handler is attached to the static RequestValues event, the getter raises it with the wanted
 * type. It then returns whatever the handler assigned through the setter. Bank and Cell are
 * unmapped.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.Model.Structure
{
    public class Test 
    {
        #region Constructor
        public Test()
        {
            ElectricalTests = new ObservableCollection<ElectricalTest>();
        }
        #endregion

        #region Properties
        
        public Int64 Id { get; set; }
        [Column("TreeId")]
        public virtual Tree Parent { get; set; }
        public DateTime? Date { get; set; }
        public Evaluation Evaluation { get; set; }
        public Int64? InspectorId { get; set; }
        public Int64? MeterId { get; set; }
        public string Sequence { get; set; }
        public string Description { get; set; }
        public virtual ObservableCollection<ElectricalTest> ElectricalTests { get; set; }
        private Meter _meter;
        [NotMapped]
        public long Bank { get; set; }
        [NotMapped]
        public long Cell { get; set; }

        private Inspector _inspector;

        /// <summary>
        /// Static, so one lock is shared by every Test instance. All Meter and Inspector reads
        /// serialize on it, and the handler runs while it is held.
        /// </summary>
        private static object SyncRoot = new object();

        public static event EventHandler<PatEventArg> RequestValues;
        public Meter Meter
        {
            get
            {
                // Without a handler, or once a value is set, the stored value is returned as it
                // is. If the handler leaves the field null, the next read raises the event again.
                lock (SyncRoot)
                {
                    if (RequestValues != null)
                        if (_meter == null)
                        {
                            RequestValues(this, new PatEventArg(typeof(Meter)));
                            return _meter;
                        }
                    return _meter;
                }
            }
            set
            {
                _meter = value;
            }
        }
        public Inspector Inspector
        {
            get
            {
                lock (SyncRoot)
                {
                    if (RequestValues != null)
                        if (_inspector == null)
                        {
                            RequestValues(this, new PatEventArg(typeof(Inspector)));
                            return _inspector;
                        }
                    return _inspector;
                }
            }
            set
            {
                _inspector = value;
            }
        }
        #endregion 

    }
  
}
