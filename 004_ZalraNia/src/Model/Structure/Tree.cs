/*
 * A node in a parent/child hierarchy holding child nodes, TreeValue properties, images and Tests.
 * Several values are derived from this data. Localization joins ShortNames up the Parent chain,
 * ContactPerson falls back to the parent's, and ReTestDate adds the "Cycle" value in months to the
 * last test's date. DictionaryValues caches Values as a dictionary. ReTestDate and Localization
 * run under a per-instance lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.Model.Structure
{
    public class Tree :  StructureBase
    {
        #region Constructor
        public Tree()
        {
            State = State.Normal;
            Values = new ObservableCollection<TreeValue>();
            Tests = new ObservableCollection<Test>();
            Childs = new ObservableCollection<Tree>();
            Images = new ObservableCollection<TreeImage>();
            TemplateId = -1;
            AddDate = DateTime.Now;
            // -1 is not above zero, so ContactPerson inherits from Parent until a real id is
            // assigned.
            ContactPersonId = -1;
            Values.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)=>
            {
                
            };
       
        }
        #endregion

        #region Properties

        [Key]
        public long Id { get; set; }
        public long TemplateId { get; set; }
        
        [Column("ParentId")]
        public virtual Tree Parent { get; set; }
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
        private string _shortName;
        public string ShortName
        {
            get { return _shortName; }
            set
            {
                _shortName = value;
                RaisePropertyChanged("ShortName");
            }
        }
        public TreeType Type { get; set; }
        private State _state;
        public State State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
        public virtual ObservableCollection<Tree> Childs { get; set; }
        public virtual ObservableCollection<Test> Tests { get; set; }
        public virtual ObservableCollection<TreeValue> Values { get; set; }
        public virtual ObservableCollection<TreeImage> Images { get; set; }
        private DateTime? _addDate;
        public DateTime? AddDate
        {
            get { return _addDate; }
            set
            {
                _addDate = value;
                RaisePropertyChanged("AddDate");
            }
        }
        /// <summary>
        /// The last item in the Tests collection order, not the latest by date; null when there are
        /// no tests.
        /// </summary>
        [Column]
        public Test LastTest
        {
            get
            {
                if (Tests != null && Tests.Count > 0)
                    return Tests.LastOrDefault();
                return null;
            }
        }

        /// <summary>
        /// Cache behind ReTestDate, returned when the node has no tests; it holds DateTime's
        /// default until something is set.
        /// </summary>
        private DateTime _reTestDate;

        private object _syncRoot = new object();

      
        public DateTime? ReTestDate
        {
            get 
            {
                lock (_syncRoot)
                {
                    // With a last test, the result is that test's Date plus the "Cycle" value in
                    // months, so a test in March with Cycle "12" gives March of the next year. A
                    // missing or non-numeric Cycle, or a test without a Date, gives null. With no
                    // test, the cached or assigned value is returned.
                    Test test = LastTest;
                    if (test != null)
                    {
                        TreeValue tValue = Values.Where(v => v.Key == "Cycle").FirstOrDefault();
                        Int32 cycle = 0;
                        if (tValue != null && Int32.TryParse(tValue.Value, out cycle))
                            if (test != null && test.Date != null)
                            {
                                _reTestDate = test.Date.Value.AddMonths(cycle);
                                return _reTestDate;
                            }

                        return null;
                    }
                    return _reTestDate; 
                }
            }
            // null is stored as DateTime.MinValue, so a later read on a node without tests returns
            // MinValue rather than null.
            set
            {
                if (value != null)
                    _reTestDate = value.Value;
                else
                    _reTestDate = DateTime.MinValue;
            }
        }
        /// <summary>
        /// Prefixes each ancestor's ShortName followed by "/". A root "B1", a child "F2" and this
        /// node "S3" give "B1/F2/S3".
        /// </summary>
        public string Localization
        {
            get
            {
                lock (_syncRoot)
                {
                    string location = ShortName;
                    var parent = Parent;
                    while (parent != null )
                    {
                        location = parent.ShortName + "/" + location;
                        parent = parent.Parent;
                    }
                    return location;
                }
            }
        }

        private string _sequenceId;
        public string SequenceId
        {
            get { return _sequenceId; }
            set { _sequenceId = value;
            RaisePropertyChanged("SequenceId");
            }
        }
        public long ContactPersonId { get; set; }

        /// <summary>
        /// An id above zero is looked up in SettingsContext.ContactPersons; if nothing matches, the
        /// result is null and the parent is not consulted. Otherwise the nearest ancestor's contact
        /// is used, or null at the root.
        /// </summary>
        public Settings.ContactPerson ContactPerson
        {
            get
            {
                if ( ContactPersonId > 0)
                    return ZalraNiaSettings.SettingsContext.ContactPersons.Where(c=>c.Id == ContactPersonId ).FirstOrDefault();
                else if ( Parent != null )
                    return Parent.ContactPerson;
                return null;
            }
        }
        public DateTime? NotificationDate { get; set; }

        private Dictionary<string, string> dictionaryValues;
        
        [NotMapped]
        public Dictionary<string, string> DictionaryValues
        {
            // Built once on first read, so later changes to Values are not reflected. When keys
            // repeat, the first value wins.
            get {
                if (dictionaryValues == null)
                {

                    dictionaryValues = new Dictionary<string, string>();
                    foreach (var value in Values)
                    {
                        if (!dictionaryValues.ContainsKey(value.Key))
                            dictionaryValues.Add(value.Key, value.Value);
                    }
                }
            return dictionaryValues; }
        }

       private static bool validationDialog = true;
        
        #endregion
    }
  
}
