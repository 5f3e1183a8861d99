/*
 * Holds the customer and contractor nodes, a demo flag and the language provider shown on a
 * report. Every setter raises change notification for its own property.
 */
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel.Reports
{
    public class CustomerContractorViewModel : ObservableObject
    {
        private LangProvider _lang;

        public LangProvider Lang
        {
            get { return _lang; }
            set { _lang = value; RaisePropertyChanged("Lang"); }
        }


        private Tree _customer;

        public Tree Customer
        {
            get { return _customer; }
            set { _customer = value; RaisePropertyChanged("Customer"); }
        }

        private Tree _contractor;

        public Tree Contractor
        {
            get { return _contractor; }
            set { _contractor = value; RaisePropertyChanged("Contractor"); }
        }


        private bool _isDemo;

        public bool IsDemo
        {
            get { return _isDemo; }
            set { _isDemo = value; RaisePropertyChanged("IsDemo"); }
        }


        /// <summary>
        /// Both labels read the MainReportGrid section of Lang on each access, so Lang must be set
        /// first. Replacing Lang later raises only Lang, not these labels.
        /// </summary>
        public string CustomerLabel
        {
            get { return Lang.ReadValue("MainReportGrid", "CustomerLabel"); }
        }

        public string ContractorLabel
        {
            get { return Lang.ReadValue("MainReportGrid", "ContractorLabel"); }
        }
    }
}
