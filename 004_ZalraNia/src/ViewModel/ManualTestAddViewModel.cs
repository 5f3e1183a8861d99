/*
 * Backs a dialog for entering a manual test: a title, a description, a PASS or FAIL evaluation,
 * and a grid of rows, each with a name, an expected value, a measured value and an include flag.
 * When built from a Tree, it seeds the rows from a fixed set of the node's data entries such as
 * producer, serial number and voltage. When built without one, it starts with no rows. Captions
 * come from the language settings, either once in the constructor or on each read, and every
 * setter raises a change notification so bound controls refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ZalraNia.Model;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel
{
    public class ManualTestAddViewModel : ModalViewModel
    {
        /// <summary>
        /// One editable grid row. Name and Value come from the source node, and MeasuredValue
        /// starts empty when the rows are seeded from a Tree.
        /// </summary>
        public class ManualTestRowViewModel : ObservableObject
        {
            private bool _includeInTest;
            private string _name, _value, _measuredValue;

            public bool IncludeInTest
            {
                get
                {
                    return _includeInTest;
                }
                set
                {
                    _includeInTest = value;
                    RaisePropertyChanged("IncludeInTest");
                    // After the notification, any handler of the outer class's static
                    // RequestRowsReorder event is told, with this row as the sender. The null
                    // check avoids invoking the event when no handler is attached.
                    if (RequestRowsReorder != null)
                        RequestRowsReorder(this, EventArgs.Empty);
                }
            }
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
            public string Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
            public string MeasuredValue
            {
                get
                {
                    return _measuredValue;
                }
                set
                {
                    _measuredValue = value;
                    RaisePropertyChanged("MeasuredValue");
                }
            }
        }

        /// <summary>
        /// The three column captions raise a notification only when the text actually changes.
        /// </summary>
        public string NameLabel { get { 
            return _NameLabel; 
        } set { if(_NameLabel!=value){_NameLabel = value; RaisePropertyChanged("NameLabel"); }
        } }
        public string ValueLabel { get { 
            return _ValueLabel; 
        } set { if(_ValueLabel!=value){_ValueLabel = value; RaisePropertyChanged("ValueLabel"); }
        } }
        public string MeasuredValueLabel { get { 
            return _MeasuredValueLabel; 
        } set { if(_MeasuredValueLabel!=value){_MeasuredValueLabel = value; RaisePropertyChanged("MeasuredValueLabel"); }
        } }

        private string _NameLabel, _ValueLabel, _MeasuredValueLabel;

        private Tree _root;

        public Tree Root { get { return _root; } }

        /// <summary>
        /// Obserwowalna na zmiany kolekcja wierszy ustawianych przez użytkownika dla ręcznego wpisu badania.
        /// </summary>
        private ObservableCollection<ManualTestRowViewModel> _values;

        /// <summary>
        /// Ocena przypisana do badania.
        /// </summary>
        private Evaluation _evaluate;

        /// <summary>
        /// Tytuł ręcznego badania.
        /// </summary>
        private string _title;

        /// <summary>
        /// Opis badania.
        /// </summary>
        private string _description;

        public ManualTestAddViewModel()
        {
            Values = new ObservableCollection<ManualTestRowViewModel>();
            // A title saved in the application settings wins. When it is null or empty, the
            // language file's visual-check text is used instead.
            _title = Properties.Settings.Default.ManualTestTitle;
            if (string.IsNullOrEmpty(_title))
                _title = ZalraNiaSettings.Lang.ReadValue("MainReportGrid","VisualCheck");
            //ContactPersonGrid NameLabel
            _NameLabel = ZalraNiaSettings.Lang.ReadValue("ContactPersonGrid", "NameLabel");
            //Value
            ValueLabel = ZalraNiaSettings.Lang.ReadValue("Value");
            //MainReportGrid - Result
            MeasuredValueLabel = ZalraNiaSettings.Lang.ReadValue("MainReportGrid","Result");
            // Every new test starts as PASS, and the choice offered is limited to PASS and FAIL.
            Evaluation = Evaluation.PASS;
            AvailableEvaluations = new List<Evaluation>() { Evaluation.PASS, Evaluation.FAIL };
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the title, the captions and the empty row
        /// collection exist before rows are added. The root must not be null.
        /// </summary>
        public ManualTestAddViewModel(Tree root) : this()
        {
            _root = root;
            // Keeps only entries whose key equals one of eight exact, case-sensitive names, in the
            // order they appear in root.Values. A node with none of them gives an empty grid, and
            // repeated keys give repeated rows.
            var _items=_root.Values.Where(t=>t.Key=="Producer" || t.Key=="Serial No." || t.Key=="Type/Model" || t.Key=="Year of production" || t.Key=="Class of protection" || t.Key=="Nominal current" || t.Key=="Voltage" || t.Key=="Power").ToList();
            foreach (var item in _items)
            {
                // Each row starts included, with the node's value as the expected value and an
                // empty measured value. Setting IncludeInTest here also fires RequestRowsReorder
                // if a handler is attached.
                Values.Add(new ManualTestRowViewModel { IncludeInTest = true, MeasuredValue = string.Empty, Name = item.Key, Value = item.Value });
            }
        }

        /// <summary>
        /// Pobiera lub ustawia wiersze widoku.
        /// </summary>
        public ObservableCollection<ManualTestRowViewModel> Values
        {
            get
            {
                return _values;
            }
            // The setter is private and is used only in the constructor. After that, rows are
            // added to or removed from this same collection instance.
            private set
            {
                _values = value;
                RaisePropertyChanged("Values");
            }
        }

        /// <summary>
        /// Pobiera listę dostępnych ocen.
        /// </summary>
        public List<Evaluation> AvailableEvaluations
        {
            get;
            private set;
        }

        /// <summary>
        /// Pobiera lub ustawia ocenę badania.
        /// </summary>
        public Evaluation Evaluation
        {
            get
            {
                return _evaluate;
            }
            set
            {
                _evaluate = value;
                RaisePropertyChanged("Evaluation");
            }
        }

        /// <summary>
        /// Pobiera lub ustawia tytuł badania.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// Pobiera lub ustawia opis badania.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        /// <summary>
        /// These three captions are read from the language settings on every get, unlike the column
        /// captions, which are fixed in the constructor.
        /// </summary>
        public String EvaluationLable { get {return ZalraNiaSettings.Lang.ReadValue("Evaluation"); } }
        public String TitleLable { get {return ZalraNiaSettings.Lang.ReadValue("MainReportGrid","TestType"); } }
        public String TestValues { get {return ZalraNiaSettings.Lang.ReadValue("MainReportGrid","Result"); } }
        /// <summary>
        /// The event is static, so a handler attached here hears IncludeInTest changes from rows of
        /// every instance of this dialog, not just this one.
        /// </summary>
        private static event EventHandler RequestRowsReorder;

        /// <summary>
        /// Drops the reference to the source Tree before the base cleanup; the rows are left as
        /// they are.
        /// </summary>
        public override void Dispose()
        {
            _root = null;
            base.Dispose();
        }
    }
}
