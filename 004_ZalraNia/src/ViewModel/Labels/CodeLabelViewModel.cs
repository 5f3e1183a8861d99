/*
 * Builds a FixedDocument of barcode or QR labels for the device nodes of a Tree. PrepareLabel
 * queues work on the UI dispatcher, which resets the error state, sets the print ticket and sets
 * the page size from the printer profile. RenderCodePage then walks the tree depth-first. Each
 * device node adds one page with its code image inside an IdentityLabelControl. Nodes that are not
 * devices are only searched for children. Switching IsBarcode calls PreRenderDocument. A node that
 * fails to render is logged and sets ErrorMessange and HasProblem.
 */
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.Structure;
using ZalraNia.View.Labels;
using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zen.Barcode;
using Image = System.Drawing.Image;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using SettingsProvider = ZalraNia.Model.SettingsProvider;

namespace ZalraNia.ViewModel.Labels
{
    public class CodeLabelViewModel : StandardPatLabelViewModel
    {
        /// <summary>
        /// True selects a Code128 barcode and false selects a QR code; it starts false.
        /// </summary>
        private bool _isBarcode;

        public CodeLabelViewModel(Tree Node)
            : base(Node)
        {
            _isBarcode = false;
            IsCodeGenerator = true;
        }

        public bool IsBarcode
        {
            get
            {
                return _isBarcode;
            }
            set
            {
                _isBarcode = value;
                RaisePropertyChanged("IsBarcode");
                // Called after the notification, so each change of code type starts a new render.
                PreRenderDocument();
            }
        }

        public override void PrepareLabel(Tree Node)
        {
            // BeginInvoke returns before the pages exist; the work runs on the UI thread, where
            // the WPF document objects belong.
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ErrorMessange = "";
                HasProblem = false;
                _document.PrintTicket = _selectedPrinter.DefaultPrintTicket;

                Size requiredSize = Printer.GetPaperSize;
                // The size comes from the printer profile's GetPaperSize, so it follows that
                // profile's SelectedPaperSize; each page reads it back from the paginator.
                this._document.DocumentPaginator.PageSize = new Size(requiredSize.Width, requiredSize.Height);

                RenderCodePage(Node, this._document);
            }));
        }

        /// <summary>
        /// Zamienia kody spoza zakresu 32 - 126 na &xx; oraz znak 38 na &&
        /// </summary>
        private static string UTFtoASCI(string code)
        {
            // Example: "a&b" becomes "a&&b", and a character with code 200 becomes "&4a;" because
            // 200 - 126 = 74 = 0x4a. A character below 32 gives a negative difference, so tab (9)
            // yields -117, formatted as "ffffff8b".
            StringBuilder drukCode = new StringBuilder();
            for (int j = 0; j < code.Length; j++)
            {
                // pierw zamiana 38 na &&
                if (code[j] == '&')
                    drukCode.Append("&&");
                // teraz zamiana innych niz 32-126 na formek &128;
                else if (code[j] >= 32 && code[j] <= 126)
                    drukCode.Append(code[j]);
                else
                    drukCode.Append("&" + (code[j] - 126).ToString("x2") + ";");

            }
            return drukCode.ToString();
        }

        private string TryGetCycle(Tree Node)
        {
            try
            {
                // Any exception during the lookup, such as from a null Values, makes the cycle
                // "12".
                return Node.Values.Where(c => c.Key == "Cycle").FirstOrDefault().Value;
            }
            catch (Exception)
            {
                return "12";
            }
        }

        private void RenderCodePage(Tree Root, FixedDocument document)
        {
            try
            {
                // A node that is not a device gets no page, and its children are visited in order,
                // so pages follow tree order.
                if (!_isDevice(Root))
                {
                    if (Root.Childs != null && Root.Childs.Count > 0)
                    {
                        foreach (var ch in Root.Childs)
                        {
                            RenderCodePage(ch, document);
                        }
                    }
                    return;
                }

                Image image = null;

                if (IsBarcode)
                {
                    var drawobj = BarcodeDrawFactory.Code128WithChecksum;
                    // The barcode holds ShortName, or Name when ShortName is null or empty.
                    string code = string.IsNullOrEmpty(Root.ShortName) ? Root.Name : Root.ShortName;
                    image = drawobj.Draw(code, Convert.ToInt32(_paperHeight));
                }
                else
                {
                    CodeQrBarcodeDraw qrobj = BarcodeDrawFactory.CodeQr;

                    // The payload is "0#", SequenceId or "---", ShortName right-aligned to 10,
                    // Localization (over 205 chars cut to 200 plus "....."), Name right-aligned to
                    // 20, the cycle, "#", SequenceId or "500", "#". For example SequenceId "7",
                    // ShortName "AB", Localization "Room", Name "Pump" and cycle "12" give "0#7" +
                    // 8 spaces + "ABRoom" + 16 spaces + "Pump12#7#". Longer names are not
                    // truncated.
                    string code = "0#"
                        + (!string.IsNullOrEmpty(Root.SequenceId) ? Root.SequenceId : "---")
                        + string.Format("{0,10}", Root.ShortName)
                        + (!string.IsNullOrEmpty(Root.Localization) ? (Root.Localization.Length > 205 ? Root.Localization.Substring(0, 200) + "....." : Root.Localization) : Root.Localization)
                        + string.Format("{0,20}", Root.Name)
                        + TryGetCycle(Root)
                        + "#"
                        + (!string.IsNullOrEmpty(Root.SequenceId) ? Root.SequenceId : "500")
                        + "#";
                    // The payload is escaped by UTFtoASCI before encoding, so every character
                    // drawn is in the 32-126 range.
                    image = qrobj.Draw(UTFtoASCI(code), Convert.ToInt32(_paperHeight));
                }
                document.PrintTicket = _selectedPrinter.DefaultPrintTicket;

                PrintTicket printTicket = _selectedPrinter.DefaultPrintTicket;

                FixedPage page = new FixedPage();
                page.Height = _document.DocumentPaginator.PageSize.Height;
                page.Width = _document.DocumentPaginator.PageSize.Width;
                page.MaxWidth = page.Width;
                page.MaxHeight = page.Height;

                // PageMediaSize takes width and then height, but here the page height is passed
                // first and the page width second.
                printTicket.PageMediaSize = new PageMediaSize(Printer.PaperType, _document.DocumentPaginator.PageSize.Height, _document.DocumentPaginator.PageSize.Width);

                MemoryStream memStream = new MemoryStream();
                image.Save(memStream, ImageFormat.Jpeg);
                // Rewinding lets BitmapImage read the JPEG from its start.
                memStream.Seek(0, SeekOrigin.Begin);

                var imageBrush = new BitmapImage();
                imageBrush.BeginInit();
                imageBrush.StreamSource = memStream;
                imageBrush.EndInit();

                // Subtracted from both page dimensions to size the label control.
                double offsetSize = 35;

                // With a swap, the page's width and height are exchanged so the control fits once
                // rotated. For a 62 page of 150 x 234, the control is 199 wide and 115 high.
                IdentityLabelControl control = new IdentityLabelControl(IsBarcode) { DataContext = new { TextVal = Root.Localization, ImgVal = imageBrush, DisplayName = Root.ShortName },
                    MaxHeight = Printer.RequireCoordinatesSwap ? page.Width - offsetSize : page.Height - offsetSize,
                    MaxWidth = Printer.RequireCoordinatesSwap ? page.Height - offsetSize : page.Width - offsetSize,
                    Height = (Printer.RequireCoordinatesSwap ? page.Width - offsetSize : page.Height - offsetSize),
                    Width = (Printer.RequireCoordinatesSwap ? page.Height - offsetSize : page.Width - offsetSize)
                };

                // apply margins
                control.Margin = Printer.GetRequiredMargin;

                // add little safty marign
                control.Margin = new Thickness(control.Margin.Left, control.Margin.Top + 7, 0, 0);

                // The margin is now the profile margin with Top raised by 7 and Right and Bottom
                // set to 0; for width 29 this gives (20, 12, 0, 0).
                page.Children.Add(control);

                // apply rotation
                if (Printer.RequireCoordinatesSwap)
                {
                    // The profile margin is replaced here. After the 90 degree clockwise turn
                    // about its top-left corner, the control extends left and down from
                    // (page.Width - 10, 20). For a 150 wide page it spans x 25-140 and y 20-219.
                    control.Margin = new Thickness(page.Width - 10, 20, 0, 0);
                    control.RenderTransform = new RotateTransform(90);
                }

                // Pages go into _document, the same object PrepareLabel passes in.
                _document.Pages.Add(new PageContent() { Child = page });
            }
            catch (Exception ex)
            {
                // Each recursive call has its own catch, so a failing node does not stop its
                // siblings from rendering.
                this.ErrorMessange = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("Dialogs", "CheckIdError");
                Logger.LogError(ex);
                this.HasProblem = true;
            }
        }
    }
}
