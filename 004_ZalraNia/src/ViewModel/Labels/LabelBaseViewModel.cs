/*
 * Base for label view models: holds the chosen print queue and, at construction, lists the local
 * and connected print queues.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using ZalraNia.Model;
using ZalraNia.Model.Structure;
using ZalraNia.View;

namespace ZalraNia.ViewModel.Labels
{
    public class LabelBaseViewModel : ModalViewModel
    {
        #region Fields
        protected PrintQueue _selectedPrinter;
        #endregion

        #region Properties

        public PrintQueue SelectedPrinter
        {
            get
            {
                return _selectedPrinter;
            }
            set
            {
                _selectedPrinter = value;
                // Notifies bindings so the printer selection stays in sync with the view.
                RaisePropertyChanged("SelectedPrinter");
            }
        }

        public List<PrintQueue> PrintersList { get; private set; }

        private readonly double coefficient = 4;

        #endregion

        #region Constructor

        public LabelBaseViewModel()
            : base()
        {
            // The queues are read once here, so a printer added later does not appear in
            // PrintersList.
            PrintersList = new List<PrintQueue>(new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }));

        }

        #endregion
    }
}
