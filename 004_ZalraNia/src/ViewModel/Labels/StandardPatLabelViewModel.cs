using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyvoTix.PrinterManager;
using ZalraNia.Model;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Properties;

namespace ZalraNia.ViewModel.Labels
{
    /// <summary>
    /// PAT label (name, last test date and result, retest date, inspector) for every device under
    /// a node, one FixedDocument page each, on the first installed supported label printer.
    /// </summary>
    public class StandardPatLabelViewModel : LabelBaseViewModel
    {
        #region Fields
        protected FixedDocument _document;
        protected double _paperHeight;
        private Tree _node;
        private PrinterCoreViewModel _printer;
        private bool _isCodeGenerator;
        private string _errorMessange;
        private bool _hasProblem;
        #endregion

        #region Properties

        public PrinterCoreViewModel Printer
        {
            get { return _printer; }
        }

        public FixedDocument Document
        {
            get { return _document; }
        }

        public bool IsCodeGenerator
        {
            get { return _isCodeGenerator; }
            set
            {
                _isCodeGenerator = value;
                RaisePropertyChanged("IsCodeGenerator");
            }
        }

        public string ErrorMessange
        {
            get { return _errorMessange; }
            set
            {
                _errorMessange = value;
                RaisePropertyChanged("ErrorMessange");
            }
        }

        public bool HasProblem
        {
            get { return _hasProblem; }
            set
            {
                _hasProblem = value;
                RaisePropertyChanged("HasProblem");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Throws InvalidOperationException when no installed print queue is one of the supported
        /// label printers; the caller then shows "NoSupportedPrinter".
        /// </summary>
        public StandardPatLabelViewModel(Tree Node)
            : base()
        {
            _node = Node;
            // The printer chosen from PrintersList brings its label settings; choosing its first
            // paper width raises ReRenderLabel, which renders the preview.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "SelectedPrinter" || SelectedPrinter == null)
                    return;
                // Matched on the queue name joined with the driver name, so either of them may
                // carry the model.
                _printer = MatchPrinter(SelectedPrinter.Name + " " + SelectedPrinter.QueueDriver.Name);
                HasProblem = _printer == null;
                ErrorMessange = HasProblem ? ZalraNiaSettings.Lang.ReadValue("Dialogs", "NoSupportedPrinter") : "";
                RaisePropertyChanged("Printer");
                if (_printer != null)
                {
                    // Each supported printer selected gets a fresh view model with its own
                    // subscription.
                    _printer.ReRenderLabel += (x, y) => PreRenderDocument();
                    // Needs AvaiablePaperWidth to hold at least one entry.
                    _printer.SelectedPaperSize = _printer.AvaiablePaperWidth[0];
                }
            };
            // The handler is attached before this assignment, so the change notification from
            // setting SelectedPrinter fills _printer, which the check below relies on.
            SelectedPrinter = PrintersList.FirstOrDefault(q => MatchPrinter(q.Name + " " + q.QueueDriver.Name) != null);
            // With no matching queue FirstOrDefault gives null, the handler returns early and
            // _printer stays null.
            if (_printer == null)
                throw new InvalidOperationException("No supported label printer is installed.");
        }

        #endregion

        #region Methods

        private static PrinterCoreViewModel MatchPrinter(string name)
        {
            // Upper-casing makes the model match case-insensitive; it is a substring test on the
            // joined name.
            name = name.ToUpperInvariant();
            if (name.Contains("QL-720NW"))
                return new BrotherQL720NWViewModel();
            if (name.Contains("QL-820NWB"))
                return new BrotherQL820NWBViewModel();
            if (name.Contains("PT-9700PC"))
                return new BrotherPT9700PCViewModel();
            if (name.Contains("CG208"))
                return new SATOCG208ViewModel();
            return null;
        }

        /// <summary>
        /// A device, or a user-defined node whose template is TreeFiledSetForDevice.
        /// </summary>
        protected bool _isDevice(Tree Node)
        {
            if (Node.Type == TreeType.Device)
                return true;
            // A template ID not found yields the default TemplateType.
            return Node.Type == TreeType.UserDefined
                && ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == Node.TemplateId).Select(t => t.Type).FirstOrDefault() == TemplateType.TreeFiledSetForDevice;
        }

        /// <summary>
        /// Starts a new document for the selected paper and fills it through PrepareLabel.
        /// </summary>
        public void PreRenderDocument()
        {
            // A new document on each render keeps pages from piling up when the paper changes.
            _document = new FixedDocument();
            _paperHeight = Printer.GetPaperSize.Height;
            PrepareLabel(_node);
            RaisePropertyChanged("Document");
        }

        public virtual void PrepareLabel(Tree Node)
        {
            ErrorMessange = "";
            HasProblem = false;
            // Set before rendering, because RenderPatPage reads the page size back from the
            // paginator.
            _document.DocumentPaginator.PageSize = Printer.GetPaperSize;
            RenderPatPage(Node);
        }

        private void RenderPatPage(Tree Node)
        {
            // Non-device nodes add no page and only pass on to their children; null Childs ends
            // that branch.
            if (!_isDevice(Node))
            {
                if (Node.Childs != null)
                {
                    foreach (Tree child in Node.Childs)
                        RenderPatPage(child);
                }
                return;
            }

            Test test = Node.LastTest;
            StackPanel label = new StackPanel() { Margin = Printer.GetRequiredMargin };
            label.Children.Add(new TextBlock() { Text = Node.ShortName + " " + Node.Name, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            // Dates use the current culture's short format and are blank when there is no test.
            label.Children.Add(new TextBlock() { Text = ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "TestDate") + ": " + ((test != null && test.Date.HasValue) ? test.Date.Value.ToShortDateString() : "") });
            label.Children.Add(new TextBlock() { Text = ZalraNiaSettings.Lang.ReadValue("MainReportGrid", "Evaluation") + ": " + ((test != null) ? ZalraNiaSettings.Lang.ReadValue("DefaultValues", test.Evaluation.ToString()) : "") });
            label.Children.Add(new TextBlock() { Text = ZalraNiaSettings.Lang.ReadValue("ReTestDate") + ": " + (Node.ReTestDate.HasValue ? Node.ReTestDate.Value.ToShortDateString() : "") });
            if (test != null && test.Inspector != null)
                label.Children.Add(new TextBlock() { Text = test.Inspector.Name + " " + test.Inspector.Surrname });

            Size size = _document.DocumentPaginator.PageSize;
            FixedPage page = new FixedPage() { Width = size.Width, Height = size.Height };
            if (Printer.RequireCoordinatesSwap)
            {
                // Turned 90 degrees about its top-left corner, the label swings left of the page,
                // so it is moved right by the page width.
                label.Width = size.Height;
                label.RenderTransform = new RotateTransform(90);
                FixedPage.SetLeft(label, size.Width);
            }
            else
            {
                label.Width = size.Width;
            }
            page.Children.Add(label);
            _document.Pages.Add(new PageContent() { Child = page });
        }

        /// <summary>
        /// Brother printers get the document through their driver (XPS). The SATO CG208 gets each
        /// page as SATO commands (the page as a bitmap) written raw to its queue.
        /// </summary>
        public void PrintDocument()
        {
            Size size = _document.DocumentPaginator.PageSize;
            if (Printer is SATOCG208ViewModel)
            {
                // Takes the last two characters of the setting, so "pl-PL" gives "PL"; an empty
                // setting gives "EN".
                string lang = !string.IsNullOrEmpty(Settings.Default.Lang) ? Settings.Default.Lang.Substring(Settings.Default.Lang.Length - 2, 2) : "EN";
                SequenceGenerator generator = new SequenceGenerator(lang);
                // All pages go into one job, each as its own start, image, quantity 1, stop block.
                using (PrintSystemJobInfo job = _selectedPrinter.AddJob("ZalraNia label"))
                using (Stream stream = job.JobStream)
                {
                    foreach (PageContent content in _document.Pages)
                    {
                        foreach (byte[] sequence in new[] { generator.StartSequence(), generator.BmpImageSequence(0, 0, PageToBmp(content.Child, size)), generator.QuantitySequence(1), generator.StopSequence() })
                            stream.Write(sequence, 0, sequence.Length);
                    }
                }
                return;
            }

            PrintTicket ticket = _selectedPrinter.DefaultPrintTicket;
            ticket.PageOrientation = Printer.DocumentOrientation;
            ticket.PageMediaSize = new PageMediaSize(Printer.PaperType, size.Height, size.Width);
            PrintQueue.CreateXpsDocumentWriter(_selectedPrinter).Write(_document, ticket);
        }

        /// <summary>
        /// The page as a one-bit BMP at the CG208's 203 dots per inch (WPF units are 1/96 inch).
        /// </summary>
        private static MemoryStream PageToBmp(FixedPage page, Size size)
        {
            // Unpainted pixels would be transparent with all channels zero and turn black in the
            // one-bit conversion.
            page.Background = Brushes.White;
            // The page is not in a visual tree, so it is measured and arranged by hand; otherwise
            // it would render at zero size.
            page.Measure(size);
            page.Arrange(new Rect(size));
            page.UpdateLayout();
            // Example: a 240 x 400 page gives 240 x 203 / 96 = 507.5 and 845.8, truncated to 507 x
            // 845 dots.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)(size.Width * 203 / 96), (int)(size.Height * 203 / 96), 203, 203, PixelFormats.Pbgra32);
            bitmap.Render(page);
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(bitmap, PixelFormats.BlackWhite, null, 0)));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            // Rewound so whoever reads the stream gets the bitmap from its first byte.
            stream.Position = 0;
            return stream;
        }

        #endregion
    }
}
