/*
 * Draws one PAT report page onto a Graphics surface. It places PrintableTextCell cells and
 * hand-drawn rectangles under a running vertical cursor: a title with an optional report number,
 * side-by-side customer and contractor boxes, a grid of selected device parameters, then visual
 * inspection, other measurements, power and RCD results, and a summary with meter, inspector,
 * dates and overall verdict. The constructor stores the language provider, device tree, test and
 * checkSet and picks header and verdict colours from App.Instance; Customer and User must be
 * assigned before Print is called. Both Print overloads draw the same sections; the one taking
 * IsPrint changes the preview title, widens parameter matching, expands inspection status into
 * five rows and, after a real print, calls AddRaportIndex to advance the 'RaportPatIndex' counter
 * that GetRaportIndex reads for the title. Exceptions are logged and end the page early.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace ZalraNia.ViewModel.Reports
{
    using System.Drawing;
    using System.Linq;

    using Helpers.Tools;

    using Model;
    using Model.SettingsProvider;
    using Model.Structure;
    using Model.Structure.Settings;


    /// <summary>
    /// Obiekt wydruku kartki testów
    /// </summary>
    internal class PrintablePATpage : PrintEngine.DocumentElements.PrintableObject
    {
        /// <summary>
        /// Static, so one value is shared by every instance. PrintLine draws through its Graphics,
        /// so it must hold the current page's PrintPageEventArgs before PrintLine is called,
        /// otherwise the call throws NullReferenceException. The Print overloads draw through their
        /// own Graphics argument and do not read it.
        /// </summary>
        internal static PrintPageEventArgs kartka;

        /// <summary>
        /// Klient
        /// </summary>
        internal Tree Customer { get; set; }

        /// <summary>
        /// Podmiot wykonujący testy
        /// </summary>
        internal Tree User { get; set; }

        /// <summary>
        /// Obiekt wydruku kartki testów
        /// </summary>
        /// <param name="Lang">Obiekt lokalizacji</param>
        /// <param name="Node">Sprzęt testowany</param>
        /// <param name="Test">Wykonany test</param>
        /// <param name="checkSet">String tablica</param>
        public PrintablePATpage(LangProvider Lang, Tree Node, Test Test, string[] checkSet)
        {
            // Lang supplies every visible label and every translated comparison; Node supplies the
            // device parameters, Test the inspection, measurement and summary data. checkSet
            // selects the parameters to show and can switch on the approval row. Print indexes the
            // first 16 entries of checkSet directly, so a shorter array makes Print throw, log the
            // error and return an empty size.
            this._lang = Lang;
            this._node = Node;
            this._test = Test;
            this._settings = checkSet;

            this.BreakAfterPrint = true;

            // Header and pass/fail colours depend on the running software instance. Every instance
            // but GTXService takes the light blue header of the other reports; FailColor and
            // PassColor are only read for GTXService further down.
            switch (App.Instance)
            {
                case App.SoftwareInstance.APLUS:
                default:
                    this.HeaderBackgroundColor = Color.LightBlue;
                    this.HeaderForegroundColor = Color.Black;
                    this.FailColor = Color.Black;
                    this.PassColor = Color.Black;
                    break;

                case App.SoftwareInstance.GTXService:
                    this.HeaderBackgroundColor = Color.FromArgb(66, 89, 104);
                    this.HeaderForegroundColor = Color.White;
                    this.FailColor = Color.Red;
                    this.PassColor = Color.Green;
                    break;
            }
        }

        /// <summary>
        /// Lookups come in two forms: a single key, and a section plus key such as
        /// "MainReportGrid". Many layout decisions compare translated strings rather than raw keys,
        /// so a key is recognised by the text it translates to.
        /// </summary>
        private LangProvider _lang;
        private Tree _node;
        private Test _test;
        /// <summary>
        /// Holds checkSet. Only indexes 0 to 15 are read when choosing which node values reach the
        /// parameter grid. The whole array is searched for "FieldApproved" when deciding whether
        /// the approval and signature row is printed.
        /// </summary>
        private string[] _settings;

        /// <summary>
        /// Metoda rysująca poziomą linię na całej szerokości strony
        /// </summary>
        /// <param name="obszar">Obszar graficzny</param>
        internal static void PrintLine(RectangleF obszar)
        {
            // Draws from the rectangle's top-left corner to its bottom-right corner, so the line
            // is horizontal only when obszar.Height is 0. For example, X 100, Y 50, Width 600 and
            // Height 0 give a 3-unit black line from (100,50) to (700,50) on kartka's Graphics.
            Pen _p = new Pen(Color.Black, 3);
            kartka.Graphics.DrawLine(_p, obszar.X, obszar.Y, obszar.X + obszar.Width, obszar.Y + obszar.Height);
            return;
        }


        /// <summary>
        /// Builds the suffix appended to the report title: a space, the localized "PatReportNo"
        /// text, a space and the stored counter. A stored "17" gives " " + label + " 17". An empty
        /// string, with no label, comes back only when numbering is switched off. AddRaportIndex
        /// advances the same stored counter after a real print, so a page shows the value read
        /// before its own increment.
        /// </summary>
        protected string GetRaportIndex()
        {
            string index = "";
            try
            {
                var con = SettingsDBContext.GetSettingsContext();
                var enabled = con.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault();
                // Numbering is off only when the stored text is exactly "False", the casing
                // bool.ToString produces. A missing IsNumerationEnabled row gives null here and a
                // stored "false" differs in case, so both leave numbering on.
                if(enabled?.Value == false.ToString())
                {
                    return index;
                }

                // When the RaportPatIndex row is absent, index stays empty and the returned suffix
                // ends with the label followed by a trailing space.
                var st = con.Settings.Where(x => x.Key == "RaportPatIndex").FirstOrDefault();
                if (st != null)
                {
                    index = st.Value;
                }
            }
            catch (Exception ex)
            {
                // A settings failure is only logged. The label is still returned with whatever
                // index had been read before the failure, usually none, so the title always
                // carries the label on this path.
                Logger.LogError(ex);
            }
            return " " + _lang.ReadValue("MainForm", "PatReportNo") + " " + index;
            
        }


        /// <summary>
        /// Funkcja drukująca obiekt
        /// </summary>
        /// <param name="g">Obiekt kanwy graficznej</param>
        /// <param name="printableArea">Obszar graficzny</param>
        /// <param name="PrintingFinished">Zmienna informująca o zakończeniu drukowania</param>
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished)
        {
            #region Wys/Szer. czcionek

            // Point sizes used across the page: 10 for body and section cells, 15 for the
            // GTXService overall verdict, 18 for the title.
            int _Font10 = 10;
            int _Font15 = 15;
            int _Font18 = 18;

            #endregion

            // RectangleF is a struct passed by value, so this 37-unit top margin moves only the
            // method's own copy. Every later section is positioned from this shifted top; the
            // caller's rectangle is untouched.
            printableArea.Y += 37;

            // All sections share this one try block. Any exception ends the rest of the page, is
            // logged and still reports printing as finished. Such exceptions include a null
            // Customer, User or _node, a test type that is null, a null _test reaching the
            // summary, or a checkSet shorter than 16 entries.
            try
            {
                SizeF Resultat = new SizeF();

                // The saved PatReportValue title is used only when it is non-empty and this
                // report's language equals the application's current language. Otherwise the
                // localized "PatReportButton" text is used. In this overload the GetRaportIndex
                // suffix is appended in both cases, so the number shows whenever numbering is
                // enabled.
                string sError = ZalraNia.Properties.Settings.Default.PatReportValue;
                if (string.IsNullOrEmpty(sError) || _lang.CurrentLang != ZalraNiaSettings.Lang.CurrentLang)
                {
                    sError = _lang.ReadValue("MainForm", "PatReportButton") + GetRaportIndex();
                }
                else
                {
                    sError += GetRaportIndex();
                }

                // The title cell is capped at 30 units high and 18-point bold. Its measured size
                // is both the start of the cursor arithmetic and the value this method returns.
                PrintEngine.DocumentElements.PrintableTextCell apptitle =
                new PrintEngine.DocumentElements.PrintableTextCell(sError, Color.White,
                                                                   this.HeaderForegroundColor)
                {
                    Font = new Font("Arial", _Font18, FontStyle.Bold),
                    MaxHeight = 30
                };
                // _Yn is the running vertical cursor for the whole page. Each section adds its
                // height to it and copies it into _prArea.Y before printing.
                Single _Yn = printableArea.Y;
                Single _Xn = printableArea.X;
                bool b;
                SizeF titleSize = apptitle.Print(g, printableArea, out b);
                // The header row starts 10 units below the title's measured height. With a title
                // 30 high at Y 87, for instance, the headers start at 127.
                _Yn += titleSize.Height + 10;

                // header area test pass fail / customer controctor protocol
                #region Strona - napis

                PrintEngine.DocumentElements.PrintableTextCell header = new PrintEngine.DocumentElements.PrintableTextCell
                    (_lang.ReadValue("MainReportGrid", "CustomerLabel"), this.HeaderBackgroundColor, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20,
                    MaxWidth = printableArea.Width / 2,
                    UseBorder = true
                };
                bool bx;
                // _prArea is the working cell rectangle. It starts as a copy of the full printable
                // area with Y at the cursor, and each cell moves its X and Y.
                RectangleF _prArea = printableArea;
                _prArea.Y = _Yn;
                SizeF size = header.Print(g, _prArea, out bx);
                // lo marks where the address boxes begin, 3 units below the customer header. A
                // header 20 high at Y 127 gives lo.Y 150, and the boxes drawn after both columns
                // start at lo.Y - 1.
                RectangleF lo = _prArea;
                lo.Y += size.Height + 3;

                header = new PrintEngine.DocumentElements.PrintableTextCell
                    (_lang.ReadValue("MainReportGrid", "ContractorLabel"), this.HeaderBackgroundColor, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20,
                    MaxWidth = printableArea.Width / 2,
                    UseBorder = true
                };
                // The contractor header starts at the horizontal middle of the page; X 100 and
                // Width 600 give 400. ve keeps this X as the left edge of the right-hand address
                // box.
                _prArea.X = _prArea.X + _prArea.Width / 2;
                size = header.Print(g, _prArea, out bx);
                RectangleF ve = _prArea;
                // Only the contractor header's height moves the cursor. Both headers share
                // MaxHeight 20, so the step is normally the same as for the customer header.
                _Yn += size.Height + 5;
                #endregion

                _prArea.Y = _Yn;
                // _HArea keeps this row's top for the contractor column. Its X is already the page
                // middle because _prArea.X was moved there for the contractor header.
                RectangleF _HArea = _prArea;

                // hasZip and hasCity record which of zip code and city printed first in the
                // customer column. This lets the second one go on the same line to the right of
                // the first.
                bool hasZip = false;
                bool hasCity = false;
                // _cityWidth is only read in the zip-after-city branch, which requires hasCity.
                // hasCity is set in the same step that stores the city's printed width here, so
                // the initial position value is never used as an offset.
                float _cityWidth = _HArea.X;
                float _cityHeight = _HArea.Y;

                // Customer (kolumna 1)
                #region Pomiar

                long zipCodeId = 0;
                long cityId = 0;
                try
                {
                    // Moves the customer's zip code ahead of the city by exchanging their Id
                    // values and re-sorting. A customer with no "City" value makes FirstOrDefault
                    // return null and throws here; the catch logs it and the values print in their
                    // existing order. When both "Zip code" and "ZipCode" exist, the "ZipCode" Id
                    // is the one used.
                    cityId = Customer.Values.Where(x => x.Key.Equals("City")).FirstOrDefault().Id;
                    if (Customer.Values.Any(x => x.Key.Equals("Zip code")))
                    {
                        zipCodeId = Customer.Values.Where(x => x.Key.Equals("Zip code")).FirstOrDefault().Id;
                    }

                    if (Customer.Values.Any(x => x.Key.Equals("ZipCode")))
                    {
                        zipCodeId = Customer.Values.Where(x => x.Key.Equals("ZipCode")).FirstOrDefault().Id;
                    }

                    // The first assignment gives the zip code cityId. The second then changes the
                    // first value found with cityId. When the city entry precedes the zip entry in
                    // the collection, the two Ids are swapped: City 5 and ZipCode 7 become City 7
                    // and ZipCode 5. The OrderBy then lists the zip code first.
                    if (zipCodeId > cityId)
                    {
                        Customer.Values.Where(x => x.Id.Equals(zipCodeId)).FirstOrDefault().Id = cityId;
                        Customer.Values.Where(x => x.Id.Equals(cityId)).FirstOrDefault().Id = zipCodeId;
                        // A new sorted collection is assigned to Customer.Values, so the new order
                        // stays on the Customer tree after printing. On a later print the zip
                        // code's Id is already lower and no swap happens.
                        Customer.Values = new System.Collections.ObjectModel.ObservableCollection<TreeValue>(Customer.Values.OrderBy(n => n.Id));
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }

                // _cHeight holds a width. It starts as the contractor header's width and is
                // replaced by the zip code's printed width, which becomes the horizontal offset of
                // a city printed after the zip code.
                float _cHeight = size.Width;
                foreach (TreeValue _t in Customer.Values)
                {
                    // _oHeight becomes the step for this row. When the current value prints
                    // nothing, size still holds the previous cell's size, so that height is
                    // carried over.
                    float _oHeight = 0;

                    _prArea.X = printableArea.X;
                    // Both the key and the names it is compared with go through the same
                    // translation. "Zip code" is therefore handled as a zip code only if it
                    // translates to the same text as "ZipCode".
                    string name = _lang.ReadValue(_t.Key);
                    string value = _t.Value;

                    // Name, Address and Phone each print at the left edge, at most half the page
                    // wide. An empty value prints nothing and, by the advance rules below, takes
                    // no vertical space.
                    if (name == _lang.ReadValue("Name") ||
                        name == _lang.ReadValue("Address") ||
                        name == _lang.ReadValue("Phone"))
                    {
                        if (value != "")
                        {
                            PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                                new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxWidth = printableArea.Width / 2
                                };


                            size = printableTextValue.Print(g, _prArea, out bx);
                        }
                    }
                    else if (name == _lang.ReadValue("ZipCode") && value != "" && !hasCity)
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        size = printableTextValue.Print(g, _prArea, out bx);
                        _cHeight = size.Width;
                        hasZip = true;
                    }
                    else if (name == _lang.ReadValue("ZipCode") && value != "" && hasCity)
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        var _tempHeight = _prArea.X;
                        _prArea.X += _cityWidth + 1;
                        size = printableTextValue.Print(g, _prArea, out bx);
                        _prArea.X = _tempHeight;

                        _cHeight = size.Width;

                        hasCity = false;
                    }
                    else if (name == _lang.ReadValue("City") && hasZip && value != "")
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        var _tempHeight = _prArea.X;
                        _prArea.X += _cHeight + 1;
                        size = printableTextValue.Print(g, _prArea, out bx);
                        _prArea.X = _tempHeight;
                    }
                    else if (name == _lang.ReadValue("City") && !hasZip && value != "")
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        size = printableTextValue.Print(g, _prArea, out bx);
                        hasCity = true;
                        _cityWidth = size.Width;
                    }

                    if (_oHeight < size.Height) _oHeight = size.Height;

                    // An empty bold cell with MaxWidth 0 is printed at the quarter-width column.
                    // Only its returned height is used: it raises size.Height, and so the row
                    // step, when it measures taller than the value just printed.
                    PrintEngine.DocumentElements.PrintableTextCell printableTextField =
                        new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 20,
                            MaxWidth = 0
                        };
                    _prArea.X = printableArea.X + printableArea.Width / 4;

                    var SizeT = printableTextField.Print(g, _prArea, out bx);
                    if (SizeT.Height > size.Height) size.Height = SizeT.Height;

                    if (_oHeight < size.Height) _oHeight = size.Height;

                    // Name, Address, Phone and a non-empty City move the cursor down a row unless
                    // a city is still waiting for its zip code. Worked order ZipCode then City:
                    // the zip code leaves Y unchanged, then the city prints to its right, passes
                    // this check and moves Y down by one row.
                    if (name == _lang.ReadValue("Name") ||
                        name == _lang.ReadValue("Address") ||
                        name == _lang.ReadValue("Phone") ||
                        name == _lang.ReadValue("City"))
                    {
                        if (value != "" && !hasCity)
                        {
                            _prArea.Y += _oHeight;
                            continue;
                        }
                    }


                    // Ends the line for a City row after a printed zip code that the check above
                    // passed over, such as one with an empty value.
                    if (name == _lang.ReadValue("City") && hasZip)
                    {
                        _prArea.Y += _oHeight;
                    }
                    else if (name == _lang.ReadValue("ZipCode") && !hasZip)
                    {
                        // Reached by a zip code printed after the city, because that branch never
                        // sets hasZip, so the shared city and zip line ends here.
                        _prArea.Y += _oHeight;
                    }
                }

                #endregion
                #region Użytkownik (kolumna 2)

                // DH, half the page width, is the width of each of the two address boxes drawn
                // once both columns are filled.
                float DH = _prArea.Width / 2;
                RectangleF _DUser = _HArea;
                // Contractor column. Each User value is split on '\n', and every non-empty line of
                // Name, Address, ZipCode, City or Phone prints on its own row. A two-line address
                // therefore takes two rows. Other keys and null values print nothing, and unlike
                // the customer column, zip code and city get separate rows.
                foreach (TreeValue _u in User.Values)
                {
                    float _oHeight = 0;

                    _DUser.X = printableArea.X + printableArea.Width / 2;
                    string name = _lang.ReadValue(_u.Key);
                    string value = _u.Value;
                    if (_oHeight < size.Height)
                        _oHeight = size.Height;

                    if (value != null)
                    {
                        string[] lines = value.Split('\n');
                        if (lines != null)
                        {
                            foreach (var line in lines)
                            {
                                if (!string.IsNullOrEmpty(line))
                                {
                                    if (name == _lang.ReadValue("Name") ||
                                        name == _lang.ReadValue("Address") ||
                                        name == _lang.ReadValue("ZipCode") ||
                                        name == _lang.ReadValue("City") ||
                                        name == _lang.ReadValue("Phone"))
                                    {
                                        if (value != "")
                                        {
                                            PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                                                new PrintEngine.DocumentElements.PrintableTextCell(line, Color.White, Color.Black)
                                                {
                                                    Font = new Font("Arial", _Font10),
                                                    MaxWidth = printableArea.Width / 4
                                                };
                                            // Every line is placed at left + 2 × (Width / 4), the
                                            // page middle: 400 for X 100 and Width 600. MaxWidth
                                            // is a quarter page, so longer text wraps within that
                                            // width.
                                            _DUser.X = printableArea.X + 2 * (printableArea.Width / 4);
                                            var sizes = printableTextValue.Print(g, _DUser, out bx);
                                            if (sizes.Height > size.Height) size.Height = sizes.Height;

                                            if (_oHeight < size.Height) _oHeight = size.Height;

                                            // The contractor cursor moves down by the measured
                                            // height of each printed line, so wrapped lines push
                                            // later rows down.
                                            _DUser.Y += sizes.Height;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                // Both boxes get the height of the taller column, from lo.Y - 1 down to the lower
                // of the two cursors; the condition reduces to _prArea.Y > _DUser.Y. The left box
                // starts at the absolute x 100, not at printableArea.X; the right one starts at
                // ve.X.
                if ((_prArea.Y - (lo.Y - 1) > _DUser.Y - (lo.Y - 1)))
                {
                    g.DrawRectangle(Pens.Black, 100, lo.Y - 1, DH, _prArea.Y - (lo.Y - 1));
                    g.DrawRectangle(Pens.Black, ve.X, lo.Y - 1, DH, _prArea.Y - (lo.Y - 1));
                }
                else
                {
                    g.DrawRectangle(Pens.Black, 100, lo.Y - 1, DH, _DUser.Y - (lo.Y - 1));
                    g.DrawRectangle(Pens.Black, ve.X, lo.Y - 1, DH, _DUser.Y - (lo.Y - 1));
                }

                // The next section begins 5 units below the taller column. With the 20 added next,
                // the gap is 25 units.
                if (_prArea.Y > _DUser.Y)
                {
                    _Yn = _prArea.Y + 5;
                }
                else
                {
                    _Yn = _DUser.Y + 5;
                }
                _Yn += 20;
                _prArea.Y = _Yn;
                _prArea.X = printableArea.X;

                #region Parametry urządzenia

                // _Pomiar is the cell rectangle for grid-style sections. Its Y is the current grid
                // row and its X is set for every cell.
                RectangleF _Pomiar = _prArea;

                _Pomiar.X = printableArea.X;
                // With _Columns 6 and _Column advancing by 2 per label and value pair, three pairs
                // fit per row. Pairs start at X + Width / 6 × _Column. With X 100 and Width 600
                // that gives 100, 300 and 500; each label is up to 105 wide and each value starts
                // 105 further right, up to 95 wide.
                int _Columns = 6;
                int _Column = 0;
                float _Pheight = 0;
                float _Pnheight = 0;
                int _col = 0;
                // A node value is shown only when its key exactly equals one of checkSet's first
                // 16 entries, checked in order until one matches. Later entries of checkSet never
                // select a parameter.
                foreach (TreeValue t in _node.Values)
                {
                    bool show = false;
                    bool contains = false;
                    for (int x = 0; x < 16; x++)
                    {
                        if (contains == false)
                        {
                            if (_settings[x] == t.Key)
                            {
                                show = true;
                                contains = true;
                            }
                        }
                    }
                    if (show)
                    {

                        // Values with a null key or a null value use no grid position, so they
                        // leave no gaps in the grid.
                        if (t != null &&
                            t.Key != null &&
                            t.Value != null)
                        {
                            var prosize = size;

                            // Positioning: _Column 0 starts a row at the left, 2 and 4 move right,
                            // and 6 wraps. On a wrap, X returns to the left, Y moves down by
                            // _Pnheight (the tallest cell of the finished row) and both counters
                            // restart for the new row.
                            if (_Column == 0)
                            {
                                _Pomiar.X = printableArea.X;
                            }
                            else if (_Column < _Columns)
                            {
                                _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _Column;

                            }
                            else
                            {
                                _Pomiar.X = printableArea.X;

                                if (prosize.Height > size.Height)
                                {
                                    _Pomiar.Y += prosize.Height;
                                    _Pheight += _Pnheight;
                                }
                                else
                                {
                                    _Pomiar.Y += _Pnheight;
                                    _Pheight += _Pnheight;
                                }

                                _Pnheight = 0;
                                _Column = 0;


                            }

                            // A label falls back to the raw key when no translation exists. Five
                            // long labels are then swapped for their localized short forms,
                            // matched by translated text, so they fit the narrow label cell.
                            string pname = _lang.ReadValue(t.Key);
                            if (String.IsNullOrEmpty(pname))
                            {
                                pname = t.Key;
                            }

                            var pvalue = t.Value;
                            if(pname == _lang.ReadValue("Classofprotection"))
                            {
                                pname = _lang.ReadValue("Classofprotectionshort");
                            }
                            if (pname == _lang.ReadValue("Cycle"))
                            {
                                pname = _lang.ReadValue("Cycleshort");
                            }
                            if (pname == _lang.ReadValue("Nominalcurrent"))
                            {
                                pname = _lang.ReadValue("Nominalcurrentshort");
                            }
                            if (pname == _lang.ReadValue("SequenceId"))
                            {
                                pname = _lang.ReadValue("SequenceIdshort");
                            }
                            if (pname == _lang.ReadValue("Yearofproduction"))
                            {
                                pname = _lang.ReadValue("Yearofproductionshort");
                            }

                            // The bordered label cell is 17.5 high at most, the same as the fixed
                            // row step used by the padding boxes after the loop.
                            PrintEngine.DocumentElements.PrintableTextCell printableTextField =
                                new PrintEngine.DocumentElements.PrintableTextCell(pname, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                                    MaxWidth = printableArea.Width / _Columns + 5,
                                    MaxHeight = 17.5f,
                                    UseBorder = true
                                };

                            Resultat = printableTextField.Print(g, _Pomiar, out bx);
                            if (!show)
                            {
                                pvalue = "";
                            }

                            PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                                new PrintEngine.DocumentElements.PrintableTextCell(pvalue, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxHeight = 17.5f,
                                    MaxWidth = printableArea.Width / _Columns - 5,
                                    UseBorder = true
                                };
                            // _col counts printed pairs so that the last row can be padded once
                            // the loop ends.
                            _col++;
                            // The value cell starts Width / 6 + 5 right of the label, and its
                            // width is Width / 6 - 5. Together the pair spans exactly Width / 3,
                            // one third of the row.
                            _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 5;


                            prosize = printableTextValue.Print(g, _Pomiar, out bx);

                            // The taller of the label (Resultat) and the value (prosize) raises
                            // _Pnheight. That becomes this row's step when the grid wraps and the
                            // gap base after the grid.
                            if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                            _Column += 2;

                        }
                    }
                }
                // Pads the last parameter row to three pairs with empty bordered boxes at fixed
                // page coordinates that do not follow printableArea. One pair left over (_col % 3
                // == 1) runs both blocks, because the first raises _col to 2. Two pairs left over
                // run only the second block, and a full row adds nothing.
                if (_col % 3 == 1)
                {
                    g.DrawRectangle(Pens.Black, 309, _Pomiar.Y, 109.5f, 17.5f);
                    g.DrawRectangle(Pens.Black, 418.5f, _Pomiar.Y, 99.5f, 17.5f);
                    _col++;
                }
                if (_col % 3 == 2)
                {
                    g.DrawRectangle(Pens.Black, 518, _Pomiar.Y, 109.5f, 17.5f);
                    g.DrawRectangle(Pens.Black, 627.5f, _Pomiar.Y, 99.5f, 17.5f);
                    _col++;
                }

                #endregion

                // The next section starts at the top of the last parameter row plus its tallest
                // cell plus a 23-unit gap.
                _Yn = _Pomiar.Y + _Pnheight + 23;
                _prArea.Y = _Yn;
                _prArea.X = printableArea.X;

                #region Przegłos

                // Visual inspection block. It is drawn only for the first test whose Type, in
                // lower case, is "visualinspection", and its title bar uses the instance-specific
                // header colours.
                if (_test != null && _test.ElectricalTests != null)
                {
                    if (_test.ElectricalTests.Where(t => t.Type.ToLower() == "visualinspection").FirstOrDefault() != null)
                    {
                        _Pheight = 0;
                        ElectricalTest IQM = _test.ElectricalTests.Where(t => (t.Type.ToLower() == "visualinspection")).FirstOrDefault();
                        PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                                new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Inspection"), this.HeaderBackgroundColor, this.HeaderForegroundColor)
                                {
                                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                                    MaxHeight = 20,
                                    UseBorder = true
                                };
                        // The cursor moves down by the title bar's measured height, and the column
                        // header row starts there.
                        Resultat = _TIQM.Print(g, _prArea, out bx);
                        _Yn += Resultat.Height;

                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _Pnheight = 0;

                        // Column header row with two Range and Evaluation pairs at 0, 0.28, 0.5
                        // and 0.78 of the width, each outlined by a fixed 177 or 137 wide, 20 high
                        // rectangle. The element names sit under Range and their statuses under
                        // Evaluation.
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHLimit =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Range"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 
                                20
                                
                            };
                        Resultat = _TIQMHLimit.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.28F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Evaluation"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20
                            };
                        
                        Resultat = _TIQMHEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIMin =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Range"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20
                            };
                        Resultat = _TIQMIMin.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.78F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Evaluation"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20
                            };
                        Resultat = _TIQMIEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X;
                        // The result grid starts 2 units below the measured height of the last
                        // header cell.
                        _prArea.Y += Resultat.Height + 2;

                        // _Columns becomes 4 for this grid. Because _col2 advances by 2, each row
                        // holds two element and status pairs, starting at X and at X + Width / 2;
                        // for X 100 and Width 600 that is 100 and 400.
                        int _col2 = 0;
                        _Columns = 4;
                        _Pomiar = _prArea;
                        int count = 0;
                        bool hasComment = false;
                        string commentText = "";
                        foreach (ElectricalResult sd in IQM.ElectricalResults)
                        {
                            if (sd != null && sd.Key != null && sd.Value != null)
                            {
                                // prosize starts as the previous cell's size, so the wrap step
                                // below can use the last measured height before anything new is
                                // printed.
                                SizeF prosize = Resultat;
                                if (_col2 == 0)
                                {
                                    _Pomiar.X = printableArea.X;
                                }
                                else if (_col2 < _Columns)
                                {
                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                }
                                else
                                {
                                    _Pomiar.X = printableArea.X;
                                    // On a wrap, the row moves down by the larger of _Pnheight and
                                    // the last printed label's height. _Pnheight is then cleared
                                    // so the new row measures its own tallest cell.
                                    if (_Pnheight > Resultat.Height &&
                                        _Pnheight > prosize.Height)
                                    {
                                        _Pomiar.Y += _Pnheight;
                                        _Pheight += _Pnheight;
                                    }
                                    else if (prosize.Height > Resultat.Height)
                                    {
                                        _Pomiar.Y += prosize.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    else
                                    {
                                        _Pomiar.Y += Resultat.Height;
                                        _Pheight += _Pnheight;
                                    }

                                    _Pnheight = 0;
                                    _col2 = 0;
                                }

                                string _QMKey = sd.Key;
                                // The element key is printed as stored; only the status passes
                                // through the DefaultValues section.
                                string _QMValue = _lang.ReadValue("DefaultValues", sd.Value);

                                // Only results whose raw key exactly matches one of these strings
                                // become element rows. Case and the trailing space in "Safety
                                // Features " must match as well. The list holds keys in more than
                                // one language.
                                var inspectionElementKeys = new string[] { "Plug", "Lead", "Case", "Mechanical", "Safety Features ", "wtffh", "Wtyk zasilający", "Przewody", "Obudowa", "Elementy mechaniczne", "Elementy bezpieczeństwa" };
                               
                                if (inspectionElementKeys.Contains(_QMKey))
                                {
                                    PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                        new PrintEngine.DocumentElements.PrintableTextCell(_QMKey, Color.White,
                                                                                           Color.Black)
                                        {
                                            Font = new Font("Arial", _Font10),
                                            MaxWidth = printableArea.Width / _Columns + 20
                                        };
                                    // Each element row gets a 177 × 17.25 box around the label and
                                    // a 137 × 17.25 box around the status. The boxes have fixed
                                    // sizes whatever the text measures.
                                    Resultat = _TIQME.Print(g, _Pomiar, out bx);
                                    g.DrawRectangle(Pens.Black, _Pomiar.X - 0, _Pomiar.Y, 177, 17.25f);

                                    PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                        new PrintEngine.DocumentElements.PrintableTextCell(_QMValue, Color.White,
                                                                                           Color.Black)
                                        {
                                            Font = new Font("Arial", _Font10),
                                            MaxWidth = printableArea.Width / _Columns - 20
                                        };
                                    // The status cell starts Width / 4 + 20 right of the label and
                                    // is Width / 4 - 20 wide, so each pair spans half the page.
                                    _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                                    prosize = _TIQMV.Print(g, _Pomiar, out bx);

                                    if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                        _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                                    _col2 += 2;
                                    g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 137, 17.25f);
                                    count++;
                                }
                                else if (_QMKey != "Status")
                                {
                                    // Any other key except "Status" is taken as free-text comment.
                                    // The key itself is the comment, and each later one replaces
                                    // the earlier, so only the last is printed.
                                    hasComment = true;
                                    commentText = _QMKey;
                                }
                            }
                        }
                        // An odd number of element rows leaves the right half of the last row
                        // empty; two empty boxes at fixed page coordinates close it.
                        if (count % 2 != 0)
                        {
                            g.DrawRectangle(Pens.Black, 413.75F, _Pomiar.Y - 0.25F, 176.5f, 17.5f);
                            g.DrawRectangle(Pens.Black, 590.5F, _Pomiar.Y - 0.25F, 136.75f, 17.5f);
                            _col++;
                        }

                        // The comment row sits one 17.5 row below the last element row, at the
                        // absolute x 100.
                        if (hasComment)
                        {
                            _Pomiar.X = 100;
                            _Pomiar.Y += 17.5f;

                            PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Comments"), Color.White,
                                                                                           Color.Black)
                                        {
                                            Font = new Font("Arial", _Font10),
                                            MaxWidth = printableArea.Width / _Columns + 20
                                        };
                            Resultat = _TIQME.Print(g, _Pomiar, out bx);
                            float x1 = _Pomiar.X;
                            float y1 = _Pomiar.Y;

                            // The comment cell's width is the page width minus the label's
                            // measured width minus 120, so a long comment wraps onto more lines.
                            PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                new PrintEngine.DocumentElements.PrintableTextCell(commentText, Color.White,
                                                                                   Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxWidth = printableArea.Width - Resultat.Width - 120
                                };
                            _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                            Resultat = _TIQMV.Print(g, _Pomiar, out bx);

                            if (_Pnheight < Resultat.Height)
                                _Pnheight = Resultat.Height;
                            _col2 += 2;

                            // Both boxes take the comment text's measured height, so a wrapped
                            // comment makes the row taller and the boxes follow it.
                            g.DrawRectangle(Pens.Black, x1, y1, 177, Resultat.Height);
                            g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, printableArea.Width - 176.75f, Resultat.Height);
                        }

                        // The next section starts at the top of the last row plus _Pnheight. That
                        // is the tallest cell of the last grid row, or the comment's height when
                        // the comment is taller.
                        _Yn = _Pomiar.Y + _Pnheight;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;
                    }
                }

                #endregion

                #region Pomiary

                // Every test whose Type is none of rcd, visualinspection and power, compared in
                // lower case, gets one row in the measurements table.
                List<ElectricalTest> _testM = null;
                if (_test != null && _test.ElectricalTests != null)
                    _testM =
                        _test.ElectricalTests.Where(
                            t => t.Type.ToLower() != "rcd" && t.Type.ToLower() != "visualinspection" && t.Type.ToLower() != "power").ToList();
                // With no such tests, the whole section, title bar included, is skipped and the
                // cursor stays where the inspection block left it.
                if (_testM != null && _testM.Count > 0)
                {
                    PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Measurements"), this.HeaderBackgroundColor, this.HeaderForegroundColor)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20,
                                UseBorder = true
                            };
                    Resultat = _TIQM.Print(g, _prArea, out bx);
                    _Yn += Resultat.Height;

                    _prArea.Y = _Yn;
                    _prArea.X = printableArea.X;

                    _Pnheight = 0;
                    // Column header row: measurement type, result, limit and evaluation at 0,
                    // 0.28, 0.5 and 0.78 of the width, outlined by 178 or 138 wide, 20 high
                    // rectangles that match the data rows.
                    PrintEngine.DocumentElements.PrintableTextCell _MLName =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "MeasurementType"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLName.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                    _prArea.X = printableArea.X + printableArea.Width * 0.28F;
                    PrintEngine.DocumentElements.PrintableTextCell _MLValue =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Result"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLValue.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                    _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                    PrintEngine.DocumentElements.PrintableTextCell _MLLimit =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Limit"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLLimit.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                    _prArea.X = printableArea.X + printableArea.Width * 0.78F;
                    PrintEngine.DocumentElements.PrintableTextCell _MLEval =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Evaluation"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLEval.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                    _prArea.X = printableArea.X;
                    _prArea.Y += Resultat.Height + 2;

                    foreach (ElectricalTest _m in _testM)
                    {
                        if (_m != null)
                        {
                            // The name falls back to the raw Type, and the result to the raw
                            // MainResult, when their translation sections have no text for them.
                            string _testmName = _lang.ReadValue("Translations", _m.Type);

                            if (String.IsNullOrEmpty(_testmName))
                            {
                                _testmName = _m.Type;
                            }


                            string _testmValue = _lang.ReadValue("ValueTranslations", _m.MainResult);
                            if (String.IsNullOrEmpty(_testmValue))
                            {
                                _testmValue = _m.MainResult;
                            }

                            string _testmlimit = _m.MainLimit;
                            // The limit is printed as stored, while the evaluation enum is
                            // translated through DefaultValues by its name.
                            string _testmevaluation = _lang.ReadValue("DefaultValues",
                                                                      _m.Evaluation.ToString());

                            _prArea.X = printableArea.X;
                            PrintEngine.DocumentElements.PrintableTextCell _TM =
                                new PrintEngine.DocumentElements.PrintableTextCell(_testmName, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxHeight = 20
                                };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                            _prArea.X = printableArea.X + printableArea.Width * 0.28F;
                            _TM = new PrintEngine.DocumentElements.PrintableTextCell(_testmValue, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                            _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                            _TM = new PrintEngine.DocumentElements.PrintableTextCell(_testmlimit, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                            _prArea.X = printableArea.X + printableArea.Width * 0.78F;
                            _TM = new PrintEngine.DocumentElements.PrintableTextCell(_testmevaluation, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                            // The cursor moves a fixed 20 per row whatever height the printed text
                            // measures, keeping rows aligned with their 20-high rectangles.
                            _prArea.Y += 20;
                        }
                    }
                }

                #endregion

                #region Power

                // _Yn was last set before the measurement rows were printed, so it is synced to
                // _prArea.Y here; the power block adds its title height to _Yn.
                _prArea.X = printableArea.X;
                _Yn = _prArea.Y;

                // Declared outside the power block so that the RCD block keeps counting pairs from
                // where the power block stopped.
                int printedPairCount = 0;
                if (_test != null && _test.ElectricalTests != null)
                {
                    // Functional test block for the first test whose Type is "power" in any letter
                    // case. It is laid out like the inspection grid: a title bar, a column header
                    // row, then two key and value pairs per row.
                    if (_test.ElectricalTests.Where(t => t.Type.ToLower() == "power").FirstOrDefault() != null)
                    {
                        _Pheight = 0;
                        _prArea.X = printableArea.X;
                        ElectricalTest IQM =
                            _test.ElectricalTests.Where(t => t.Type.ToLower() == "power").FirstOrDefault();
                        PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                                new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "FunctionalTest"), this.HeaderBackgroundColor, this.HeaderForegroundColor)
                                {
                                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                                    MaxHeight = 20,
                                    UseBorder = true
                                };
                        Resultat = _TIQM.Print(g, _prArea, out bx);
                        _Yn += Resultat.Height;

                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _Pnheight = 0;

                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHLimit =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "MeasurementType"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMHLimit.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.28F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Result"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMHEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIMin =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "MeasurementType"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMIMin.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.78F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Result"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMIEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X;
                        _prArea.Y += Resultat.Height + 2;

                        int _col2 = 0;
                        _Columns = 4;
                        _Pomiar = _prArea;
                        foreach (ElectricalResult _sd in IQM.ElectricalResults)
                        {
                            if (_sd != null && _sd.Key != null && _sd.Value != null)
                            {
                                SizeF prosize = Resultat;
                                if (_col2 == 0)
                                {
                                    _Pomiar.X = printableArea.X;
                                }
                                else if (_col2 < _Columns)
                                {
                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                }
                                else
                                {
                                    _Pomiar.X = printableArea.X;

                                    // On a wrap, the row moves down by the last printed label's
                                    // height, and _col2 restarts at the left.
                                    if (prosize.Height > Resultat.Height)
                                    {
                                        _Pomiar.Y += prosize.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    else
                                    {
                                        _Pomiar.Y += Resultat.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    _col2 = 0;
                                }

                                // Only the "Clamp" key is translated, from the Translations
                                // section. Every other key, and every value, prints exactly as
                                // stored.
                                string _QMKey = _sd.Key;
                                if (_QMKey == "Clamp")
                                {
                                    _QMKey = _lang.ReadValue("Translations", _sd.Key);
                                }
                                string _QMValue = _sd.Value;

                                PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMKey, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns + 20
                                    };
                                Resultat = _TIQME.Print(g, _Pomiar, out bx);
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.5f);
                                PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMValue, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns - 20
                                    };
                                // Counted before the value prints, so even a pair whose value cell
                                // fails to print has already been counted.
                                printedPairCount++;

                                _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                                prosize = _TIQMV.Print(g, _Pomiar, out bx);
                                if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                    _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                                _col2 += 2;
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 137, 17.5f);



                            }

                        }


                        // _Yn is left at the top of the last result row.
                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _prArea.X = printableArea.X + printableArea.Width * 0F;
                        // An odd pair count leaves the right half of the last row empty. _Pomiar.Y
                        // first moves one 17.5 row down, then two empty boxes are drawn 17.5 above
                        // that point, over the empty half, from the absolute x 414.
                        if (printedPairCount % 2 != 0)
                        {
                            _Pomiar.Y += 17.5f;
                            _Pomiar.X = 414;
                            g.DrawRectangle(Pens.Black, _Pomiar.X - 0.5F, _Pomiar.Y - 17.5F, 177, 17.5f);
                            g.DrawRectangle(Pens.Black, _Pomiar.X + 176.5F, _Pomiar.Y - 17.5F, 136.75f, 17.5f);
                        }

                        // Verdict row: a bold label at the absolute x 100 in a 313.5 wide box,
                        // followed by the evaluation text in a second 313.5 wide box.
                        _Pomiar.X = 100;
                        PrintEngine.DocumentElements.PrintableTextCell _RCDQM =
                             new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "VisualInspectionEvaluation"), Color.White,
                                                                                Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxWidth = 
                                printableArea.Width / 2
                                
                            };
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        // The overall test evaluation is looked up by its enum name as a single
                        // key, such as "PASS". The summary block instead looks it up in the
                        // DefaultValues section.
                        _RCDQM = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue(_test.Evaluation.ToString()), Color.White,
                                                                                  Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxWidth = printableArea.Width / 2

                        };
                        _Pomiar.X = _Pomiar.X + 313.5f;
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        if (_Pnheight < Resultat.Height)
                            _Pnheight = Resultat.Height;
                        _col2 += 2;
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        // The cursor moves one 17.5 row past the verdict, and _Yn and _prArea
                        // follow so the RCD block starts below it.
                        _Pomiar.Y += 17.5f;

                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _prArea.X = printableArea.X + printableArea.Width * 0F;
                    }
                }


                #endregion

                #region Rcd

                // RCD block for the first test whose Type is "rcd" in any letter case.
                if (_test != null && _test.ElectricalTests != null)
                {
                    if (_test.ElectricalTests.Where(t => t.Type.ToLower() == "rcd").FirstOrDefault() != null)
                    {
                        _Pheight = 0;

                        ElectricalTest IQM =
                            _test.ElectricalTests.Where(t => t.Type.ToLower() == "rcd").FirstOrDefault();
                        // The title text "RCD" is not localized and uses regular weight, unlike
                        // the bold titles of the other blocks.
                        PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                            new PrintEngine.DocumentElements.PrintableTextCell("RCD", this.HeaderBackgroundColor, this.HeaderForegroundColor)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                        Resultat = _TIQM.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.5f);

                        // _Yn carries on from the end of the power verdict row. Without a power
                        // block, it carries on from the value it was synced to just before that
                        // block.
                        _Yn += Resultat.Height;

                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        int _col2 = 0;
                        _Columns = 4;
                        _Pomiar = _prArea;
                        _Pnheight = 0;
                        foreach (ElectricalResult _sd in IQM.ElectricalResults)
                        {
                            if (_sd != null && _sd.Key != null && _sd.Value != null)
                            {
                                SizeF prosize = Resultat;
                                if (_col2 == 0)
                                {
                                    _Pomiar.X = printableArea.X;
                                }
                                else if (_col2 < _Columns)
                                {
                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                }
                                else
                                {
                                    _Pomiar.X = printableArea.X;
                                    if (prosize.Height > Resultat.Height)
                                    {
                                        _Pomiar.Y += prosize.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    else
                                    {
                                        _Pomiar.Y += Resultat.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    _col2 = 0;
                                }

                                // Keys are translated from Translations and values from
                                // DefaultValues. The measurements table falls back to raw text
                                // when a translation is empty, but these lookups do not.
                                string _QMKey = _lang.ReadValue("Translations", _sd.Key);
                                string _QMValue = _lang.ReadValue("DefaultValues", _sd.Value);

                                PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMKey, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns + 20
                                    };
                                Resultat = _TIQME.Print(g, _Pomiar, out bx);
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.5f);
                                PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMValue, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns - 20
                                    };
                                // Keeps adding to the power block's count.
                                printedPairCount++;

                                _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                                prosize = _TIQMV.Print(g, _Pomiar, out bx);
                                if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                    _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                                _col2 += 2;
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 137, 17.5f);

                            }
                        }

                        // _Yn is left at the top of the last RCD result row before the padding
                        // check.
                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        // printedPairCount also includes the power results, so the padding depends on the
                        // combined count of the two sections.
                        if (printedPairCount % 2 != 0)
                        {
                            _Pomiar.Y += 17.5f;
                            _Pomiar.X = 414;
                            g.DrawRectangle(Pens.Black, _Pomiar.X - 0.5F, _Pomiar.Y - 17.5F, 177, 17.5f);
                            g.DrawRectangle(Pens.Black, _Pomiar.X + 176.5F, _Pomiar.Y - 17.5F, 137, 17.5f);
                        }

                        // The same verdict row as after the power results, here closing the RCD
                        // block.
                        _Pomiar.X = 100;
                        PrintEngine.DocumentElements.PrintableTextCell _RCDQM =
                             new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "VisualInspectionEvaluation"), Color.White,
                                                                                Color.Black)
                             {
                                 Font = new Font("Arial", _Font10, FontStyle.Bold),
                                 MaxWidth = printableArea.Width / 2
                                
                             };
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        _RCDQM = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue(_test.Evaluation.ToString()), Color.White,
                                                                                  Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxWidth = printableArea.Width / 2

                        };
                        _Pomiar.X = _Pomiar.X + 313.5f;
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        if (_Pnheight < Resultat.Height)
                            _Pnheight = Resultat.Height;
                        _col2 += 2;
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        // The cursor steps one 17.5 row past this verdict row.
                        _Pomiar.Y += 17.5f;

                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _prArea.X = printableArea.X + printableArea.Width * 0F;
                        // Two extra 17.5 rows separate the RCD block from the summary.
                        _prArea.Y += 2 * 17.5f;
                    }
                }

                #endregion

                #region Ustalenia

                // Summary block. _test is used from here on without a null check, so a null test
                // ends the page through the outer catch. A missing meter leaves its name and
                // serial empty.
                string pMeterName = _test.Meter != null ? _test.Meter.Name : "";
                string pMeterSN = _test.Meter != null ? _test.Meter.SerialNo : "";
                if (_test.Meter != null)
                {
                    string pMeterType = _test.Meter.Type;
                }
                // The summary starts 20 units lower. Its rows are a fixed 20 apart, with columns
                // at 0, 0.25, 0.6 and 0.85 of the width.
                _prArea.Y += 20;

                // A missing inspector prints as an empty name.
                string Tester = _test.Inspector != null ? _test.Inspector.Name : "";
                // The dotted placeholder is printed only in the approval row.
                string Signature = "................................";
                string zdate = "n/a";

                string tdate = "n/a";
                string Cycle = null;
                // Dates use ToShortDateString, so their format follows the current culture.
                // Without a test date, both dates stay "n/a" and Cycle stays null.
                if (_test.Date.HasValue)
                {
                    int m = 0;
                    var date = _test.Date.Value;
                    zdate = date.ToShortDateString();
                    if (_node != null && _node.Values != null)
                    {
                        // Cycle is the device node's first value whose key is exactly "Cycle".
                        Cycle = _node.Values.Where(x => x.Key == "Cycle").Select(x => x.Value).FirstOrDefault();
                    }
                    // The retest date is the test date plus Cycle months when Cycle parses as an
                    // int. "12" adds twelve months; "1y", blank or missing leaves the retest date
                    // at "n/a".
                    if (!string.IsNullOrWhiteSpace(Cycle) && int.TryParse(Cycle, out m))
                    {
                        date = _test.Date.Value;
                        date = date.AddMonths(m);
                        tdate = date.ToShortDateString();
                    }
                }
                // The overall evaluation text comes from the DefaultValues section, keyed by the
                // enum name.
                string _EvaluationOA = _lang.ReadValue("DefaultValues", _test.Evaluation.ToString());
                _prArea.X = printableArea.X + printableArea.Width * 0F;
                PrintEngine.DocumentElements.PrintableTextCell _Table =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Measurer"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10),
                            MaxHeight = 20
                        };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(pMeterName, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);
                // The serial number follows the meter name 2 units after its measured width; a
                // 90-wide name puts "(SN: ...)" 92 units to the right. With no meter name the
                // serial is not printed at all.
                if (!string.IsNullOrEmpty(pMeterName))
                {

                    _prArea.X += Resultat.Width + 2;
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(" (SN: " + pMeterSN + ")", Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);
                }


                // Right-hand pair of the row: the label at 0.6 and the value at 0.85 of the width.
                // X 100 and Width 600 give 460 and 610.
                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "TestDate"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(zdate, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);


                // Second row: the inspector on the left, the raw Cycle text on the right.
                _prArea.Y += 20;
                _prArea.X = printableArea.X + printableArea.Width * 0F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Inspector"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(Tester, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MetersGrid", "Cycle"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;
                // The raw Cycle string is printed. It is null when the node has no Cycle value or
                // when the test has no date.
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(Cycle, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                // Third row: the left pair prints empty cells, and the retest label and date print
                // in bold on the right.
                _prArea.Y += 20;
                _prArea.X = printableArea.X + printableArea.Width * 0F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty,
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                // This label is looked up with a single key, outside the MainReportGrid section
                // used by the other summary labels.
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("ReTestDate"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(tdate, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.Y += 20;
                _prArea.X = printableArea.X + printableArea.Width * 0F;

                // An exact match anywhere in checkSet counts, not only in its first 16 entries.
                // With "FieldApproved", the row shows the Approved label and a dotted signature
                // line; without it, two empty cells take the same places.
                if (_settings.Contains("FieldApproved"))
                {
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Approved"), Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);

                    _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(Signature, Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);
                }
                else
                {
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);


                    _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);
                }


                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                // The overall verdict shares the fourth row with the approval pair.
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "OverallEvaluation"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;

                // Only App.SoftwareInstance.GTXService colours the verdict: red for FAIL and green
                // for PASS, as set by the constructor. Any other evaluation stays black.
                Color co = Color.Black;
                if (App.Instance == App.SoftwareInstance.GTXService)
                {
                    switch (_test.Evaluation)
                    {
                        case Evaluation.FAIL:
                            co = this.FailColor;
                            break;
                        case Evaluation.PASS:
                            co = this.PassColor;
                            break;
                    }
                    // For GTXService the verdict is 15-point bold, 25 high at most, so it stands
                    // out from the 10-point rows.
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(_EvaluationOA, Color.White, co)
                            {
                                Font = new Font("Arial", _Font15, FontStyle.Bold),
                                MaxHeight = 25
                            };
                }
                else
                {
                    // Other instances print the verdict black, 10-point bold, 20 high at most.
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(_EvaluationOA, Color.White, co)
                    {
                        Font = new Font("Arial", _Font10, FontStyle.Bold),
                        MaxHeight = 20
                    };
                }

                Resultat = _Table.Print(g, _prArea, out bx);
                // The cursor is moved past the verdict, but the returned size is only the title's.
                _prArea.Y += _Table.MaxHeight;

                #endregion

                // Both the success path and the error path report the page as finished, so this
                // object is not asked to continue on a further call.
                PrintingFinished = true;
                return titleSize;
            }
            catch (Exception ex)
            {
                // Whatever was drawn before the failure stays on the Graphics surface; an empty
                // size is returned.
                Logger.LogError(ex);
                PrintingFinished = true;
                return new SizeF();
            }

        }

        /// <summary>
        /// Draws the same page as the three-argument Print, with IsPrint separating a real print
        /// from a preview. Only a real print appends the report number and afterwards advances it
        /// through AddRaportIndex. Parameters go two pairs per row with wider key matching, "test
        /// wizualny" also counts as visual inspection, and a "Status" result becomes five element
        /// rows.
        /// </summary>
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool IsPrint)
        {
            #region Wys/Szer. czcionek

            int _Font10 = 10;
            int _Font15 = 15;
            int _Font18 = 18;

            #endregion

            // The same 37-unit top margin, applied to the local copy.
            printableArea.Y += 37;

            try
            {
                SizeF Resultat = new SizeF();
                string sError = ZalraNia.Properties.Settings.Default.PatReportValue;
                // For a real print the title follows the same rules as the other overload, number
                // suffix included.
                if (IsPrint)
                {
                    if (string.IsNullOrEmpty(sError) || _lang.CurrentLang != ZalraNiaSettings.Lang.CurrentLang)
                    {
                        sError = _lang.ReadValue("MainForm", "PatReportButton") + GetRaportIndex();
                    }
                    else
                    {
                        sError += GetRaportIndex();
                    }
                }
                else
                {
                    // For a preview no number is appended. The localized button text is used when
                    // the saved title is empty or the languages differ; otherwise the saved title
                    // is replaced by the fixed " Raport PAT " text.
                    if (string.IsNullOrEmpty(sError) || _lang.CurrentLang != ZalraNiaSettings.Lang.CurrentLang)
                    {
                        sError = _lang.ReadValue("MainForm", "PatReportButton");
                    }
                    else
                    {
                        sError = " Raport PAT ";
                    }
                }

                #region Strona nazwa - text pat

                PrintEngine.DocumentElements.PrintableTextCell apptitle =
                new PrintEngine.DocumentElements.PrintableTextCell(sError, Color.White,
                                                                   this.HeaderForegroundColor)
                {
                    Font = new Font("Arial", _Font18, FontStyle.Bold),
                    MaxHeight = 30
                };

                Single _Yn = printableArea.Y;
                Single _Xn = printableArea.X;
                bool b;
                // The title's measured size is kept here and returned at the end of a successful
                // run.
                SizeF titleSize = apptitle.Print(g, printableArea, out b);

                _Yn += titleSize.Height + 10;

                #endregion

                #region Strona - napis area

                PrintEngine.DocumentElements.PrintableTextCell header = new PrintEngine.DocumentElements.PrintableTextCell
                    (_lang.ReadValue("MainReportGrid", "CustomerLabel"), this.HeaderBackgroundColor, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20,
                    MaxWidth = printableArea.Width / 2,
                    UseBorder = true
                };
                bool bx;
                RectangleF _prArea = printableArea;
                _prArea.Y = _Yn;

                SizeF size = header.Print(g, _prArea, out bx);
                // lo again marks 3 units below the customer header, and the address boxes start at
                // lo.Y - 1.
                RectangleF lo = _prArea;
                lo.Y += size.Height + 3;

                header = new PrintEngine.DocumentElements.PrintableTextCell
                    (_lang.ReadValue("MainReportGrid", "ContractorLabel"), this.HeaderBackgroundColor, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20,
                    MaxWidth = printableArea.Width / 2,
                    UseBorder = true
                };
                // The contractor header and its box start at the page middle.
                _prArea.X = _prArea.X + _prArea.Width / 2;

                size = header.Print(g, _prArea, out bx);
                RectangleF ve = _prArea;
                _Yn += size.Height + 5;
                #endregion

                _prArea.Y = _Yn;
                RectangleF _HArea = _prArea;

                bool hasZip = false;
                bool hasCity = false;
                float _cityWidth = _HArea.X;
                float _cityHeight = _HArea.Y;

                // Customer (kolumna 1)
                #region Pomiar

                long zipCodeId = 0;
                long cityId = 0;
                try
                {
                    // The same zip-before-city reordering as in the other overload, with the same
                    // lasting change to Customer.Values and the same logged failure when "City" is
                    // absent.
                    cityId = Customer.Values.Where(x => x.Key.Equals("City")).FirstOrDefault().Id;
                    if (Customer.Values.Any(x => x.Key.Equals("Zip code")))
                    {
                        zipCodeId = Customer.Values.Where(x => x.Key.Equals("Zip code")).FirstOrDefault().Id;
                    }

                    if (Customer.Values.Any(x => x.Key.Equals("ZipCode")))
                    {
                        zipCodeId = Customer.Values.Where(x => x.Key.Equals("ZipCode")).FirstOrDefault().Id;
                    }

                    if (zipCodeId > cityId)
                    {
                        Customer.Values.Where(x => x.Id.Equals(zipCodeId)).FirstOrDefault().Id = cityId;
                        Customer.Values.Where(x => x.Id.Equals(cityId)).FirstOrDefault().Id = zipCodeId;
                        Customer.Values = new System.Collections.ObjectModel.ObservableCollection<TreeValue>(Customer.Values.OrderBy(n => n.Id));
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }

                float _cHeight = size.Width;
                // Customer column with the same rules: Name, Address and Phone on their own lines,
                // and zip code and city sharing one line in whichever order they arrive.
                foreach (TreeValue _t in Customer.Values)
                {
                    float _oHeight = 0;

                    _prArea.X = printableArea.X;
                    string name = _lang.ReadValue(_t.Key);
                    string value = _t.Value;

                    if (name == _lang.ReadValue("Name") ||
                        name == _lang.ReadValue("Address") ||
                        name == _lang.ReadValue("Phone"))
                    {
                        if (value != "")
                        {
                            PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                                new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxWidth = printableArea.Width / 2
                                };


                            size = printableTextValue.Print(g, _prArea, out bx);
                        }
                    }
                    else if (name == _lang.ReadValue("ZipCode") && value != "" && !hasCity)
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        size = printableTextValue.Print(g, _prArea, out bx);
                        _cHeight = size.Width;
                        hasZip = true;
                    }
                    else if (name == _lang.ReadValue("ZipCode") && value != "" && hasCity)
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        var _tempHeight = _prArea.X;
                        _prArea.X += _cityWidth + 1;
                        size = printableTextValue.Print(g, _prArea, out bx);
                        _prArea.X = _tempHeight;

                        _cHeight = size.Width;

                        hasCity = false;
                    }
                    else if (name == _lang.ReadValue("City") && hasZip && value != "")
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        var _tempHeight = _prArea.X;
                        _prArea.X += _cHeight + 1;
                        size = printableTextValue.Print(g, _prArea, out bx);
                        _prArea.X = _tempHeight;
                    }
                    else if (name == _lang.ReadValue("City") && !hasZip && value != "")
                    {
                        PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                            new PrintEngine.DocumentElements.PrintableTextCell(value, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxWidth = printableArea.Width / 2
                            };
                        size = printableTextValue.Print(g, _prArea, out bx);
                        hasCity = true;
                        _cityWidth = size.Width;
                    }

                    if (_oHeight < size.Height) _oHeight = size.Height;

                    PrintEngine.DocumentElements.PrintableTextCell printableTextField =
                        new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 20,
                            MaxWidth = 0
                        };
                    // The same empty bold cell at the quarter-width column; its height can raise
                    // the row step.
                    _prArea.X = printableArea.X + printableArea.Width / 4;

                    var SizeT = printableTextField.Print(g, _prArea, out bx);
                    if (SizeT.Height > size.Height) size.Height = SizeT.Height;

                    if (_oHeight < size.Height) _oHeight = size.Height;

                    if (name == _lang.ReadValue("Name") ||
                        name == _lang.ReadValue("Address") ||
                        name == _lang.ReadValue("Phone") ||
                        name == _lang.ReadValue("City"))
                    {
                        // The cursor holds while a city waits for a zip code or a zip code waits
                        // for a city, so that pair shares one line.
                        if (value != "" && !hasCity)
                        {
                            _prArea.Y += _oHeight;
                            continue;
                        }
                    }


                    if (name == _lang.ReadValue("City") && hasZip)
                    {
                        _prArea.Y += _oHeight;
                    }
                    else if (name == _lang.ReadValue("ZipCode") && !hasZip)
                    {
                        _prArea.Y += _oHeight;
                    }
                }

                #endregion

                #region Użytkownik (kolumna 2)

                // Each address box is half the page width.
                float DH = _prArea.Width / 2;
                RectangleF _DUser = _HArea;
                // Contractor column: each non-empty line of a multi-line value gets its own row at
                // the page middle.
                foreach (TreeValue _u in User.Values)
                {
                    float _oHeight = 0;

                    _DUser.X = printableArea.X + printableArea.Width / 2;
                    string name = _lang.ReadValue(_u.Key);
                    string value = _u.Value;
                    if (_oHeight < size.Height)
                        _oHeight = size.Height;

                    if (value != null)
                    {
                        string[] lines = value.Split('\n');
                        if (lines != null)
                        {
                            foreach (var line in lines)
                            {
                                if (!string.IsNullOrEmpty(line))
                                {
                                    if (name == _lang.ReadValue("Name") ||
                                        name == _lang.ReadValue("Address") ||
                                        name == _lang.ReadValue("ZipCode") ||
                                        name == _lang.ReadValue("City") ||
                                        name == _lang.ReadValue("Phone"))
                                    {
                                        if (value != "")
                                        {
                                            PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                                                new PrintEngine.DocumentElements.PrintableTextCell(line, Color.White, Color.Black)
                                                {
                                                    Font = new Font("Arial", _Font10),
                                                    MaxWidth = printableArea.Width / 4
                                                };
                                            // Placed at the page middle, a quarter page wide, with
                                            // the contractor cursor moving by each line's measured
                                            // height.
                                            _DUser.X = printableArea.X + 2 * (printableArea.Width / 4);
                                            var sizes = printableTextValue.Print(g, _DUser, out bx);
                                            if (sizes.Height > size.Height) size.Height = sizes.Height;

                                            if (_oHeight < size.Height) _oHeight = size.Height;

                                            _DUser.Y += sizes.Height;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

                #region Alginment
                // The box height follows the taller of the two columns; the left box is fixed at x
                // 100.
                if ((_prArea.Y - (lo.Y - 1) > _DUser.Y - (lo.Y - 1)))
                {
                    g.DrawRectangle(Pens.Black, 100, lo.Y - 1, DH, _prArea.Y - (lo.Y - 1));
                    g.DrawRectangle(Pens.Black, ve.X, lo.Y - 1, DH, _prArea.Y - (lo.Y - 1));
                }
                else
                {
                    g.DrawRectangle(Pens.Black, 100, lo.Y - 1, DH, _DUser.Y - (lo.Y - 1));
                    g.DrawRectangle(Pens.Black, ve.X, lo.Y - 1, DH, _DUser.Y - (lo.Y - 1));
                }

                // The next section begins 5 below the taller column, plus the 20 added just after.
                if (_prArea.Y > _DUser.Y)
                {
                    _Yn = _prArea.Y + 5;
                }
                else
                {
                    _Yn = _DUser.Y + 5;
                }
                #endregion


                _Yn += 20;
                _prArea.Y = _Yn;
                _prArea.X = printableArea.X;

                #region Parametry urządzenia

                RectangleF _Pomiar = _prArea;

                _Pomiar.X = printableArea.X;
                // _Columns 4 gives two pairs per row instead of three. With X 100 and Width 600,
                // pairs start at 100 and 400, labels are up to 155 wide, and values start 155 to
                // the right, up to 145 wide.
                int _Columns = 4;
                int _Column = 0;
                float _Pheight = 0;
                float _Pnheight = 0;
                int _col = 0;
                foreach (TreeValue t in _node.Values)
                {
                    // A null value is replaced by an empty string on the node itself. It then
                    // passes the null check below and prints as an empty cell, and the change
                    // stays on the node after printing.
                    if (t.Value == null)
                        t.Value = "";
                    bool show = false;
                    bool contains = false;
                    // Wider matching than the other overload: a value is shown when a checkSet
                    // entry equals its key or contains the key in lower case. An entry
                    // "fieldserialno" shows the key "SerialNo". An empty key matches every entry.
                    // A null entry among the first 16, or a null key, throws and ends the page.
                    for (int x = 0; x < 16; x++)
                    {
                        if (contains == false)
                        {
                            if (_settings[x] == t.Key || _settings[x].Contains(t.Key.ToLower()))
                            {
                                show = true;
                                contains = true;
                            }

                            // Case-sensitive substring tests: an entry containing "Model" shows
                            // every key containing "Model", and the same holds for "SequenceId".
                            if (_settings[x].Contains("Model"))
                            {
                                if (t.Key.Contains("Model"))
                                {
                                    show = true;
                                    contains = true;
                                }
                            }

                            if (_settings[x].Contains("SequenceId"))
                            {
                                if (t.Key.Contains("SequenceId"))
                                {
                                    show = true;
                                    contains = true;
                                }
                            }
                        }
                    }
                    if (show)
                    {

                        if (t != null &&
                            t.Key != null &&
                            t.Value != null)
                        {
                            var prosize = size;

                            // Same positioning as the three-pair grid, but the row wraps when
                            // _Column reaches 4.
                            if (_Column == 0)
                            {
                                _Pomiar.X = printableArea.X;
                            }
                            else if (_Column < _Columns)
                            {
                                _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _Column;

                            }
                            else
                            {
                                _Pomiar.X = printableArea.X;

                                if (prosize.Height > size.Height)
                                {
                                    _Pomiar.Y += prosize.Height;
                                    _Pheight += _Pnheight;
                                }
                                else
                                {
                                    _Pomiar.Y += _Pnheight;
                                    _Pheight += _Pnheight;
                                }

                                _Pnheight = 0;
                                _Column = 0;


                            }

                            string pname = _lang.ReadValue(t.Key);
                            if (String.IsNullOrEmpty(pname))
                            {
                                pname = t.Key;
                            }

                            var pvalue = t.Value;
                            if (pname == _lang.ReadValue("Classofprotection"))
                            {
                                pname = _lang.ReadValue("Classofprotectionshort");
                            }
                            if (pname == _lang.ReadValue("Cycle"))
                            {
                                pname = _lang.ReadValue("Cycleshort");
                            }
                            if (pname == _lang.ReadValue("Nominalcurrent"))
                            {
                                pname = _lang.ReadValue("Nominalcurrentshort");
                            }
                            if (pname == _lang.ReadValue("SequenceId"))
                            {
                                pname = _lang.ReadValue("SequenceIdshort");
                            }
                            if (pname == _lang.ReadValue("Yearofproduction"))
                            {
                                pname = _lang.ReadValue("Yearofproductionshort");
                            }

                            // The label is Width / 4 + 5 wide and the value starts that far right
                            // and is Width / 4 - 5 wide, so each pair spans exactly half the page.
                            PrintEngine.DocumentElements.PrintableTextCell printableTextField =
                                new PrintEngine.DocumentElements.PrintableTextCell(pname, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                                    MaxWidth = printableArea.Width / _Columns + 5,
                                    MaxHeight = 17.5f,
                                    UseBorder = true
                                };

                            Resultat = printableTextField.Print(g, _Pomiar, out bx);
                            if (!show)
                            {
                                pvalue = "";
                            }

                            PrintEngine.DocumentElements.PrintableTextCell printableTextValue =
                                new PrintEngine.DocumentElements.PrintableTextCell(pvalue, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxHeight = 17.5f,
                                    MaxWidth = printableArea.Width / _Columns - 5,
                                    UseBorder = true
                                };
                            _col++;
                            _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 5;


                            prosize = printableTextValue.Print(g, _Pomiar, out bx);

                            if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                            _Column += 2;

                        }
                    }
                }

                #endregion

                // The last row here is not padded with empty boxes; the next section starts 23
                // units below it.
                _Yn = _Pomiar.Y + _Pnheight + 23;
                _prArea.Y = _Yn;
                _prArea.X = printableArea.X;

                #region Przegłos

                if (_test != null && _test.ElectricalTests != null)
                {
                    // Either "visualinspection" or "test wizualny", in any letter case, counts as
                    // the inspection test, and the first such test is used.
                    if (_test.ElectricalTests.Where(t => t.Type.ToLower() == "visualinspection" || t.Type.ToLower() == "test wizualny").FirstOrDefault() != null)
                    {
                        _Pheight = 0;
                        ElectricalTest IQM = _test.ElectricalTests.Where(t => (t.Type.ToLower() == "visualinspection" || t.Type.ToLower() == "test wizualny")).FirstOrDefault();
                        PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                                new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Inspection"), this.HeaderBackgroundColor, this.HeaderForegroundColor)
                                {
                                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                                    MaxHeight = 20,
                                    UseBorder = true
                                };
                        Resultat = _TIQM.Print(g, _prArea, out bx);
                        _Yn += Resultat.Height;

                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _Pnheight = 0;

                        // Same column header row as the other overload: Range and Evaluation
                        // twice, in 177 and 137 wide boxes.
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHLimit =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Range"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20

                            };
                        Resultat = _TIQMHLimit.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.28F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Evaluation"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20
                            };

                        Resultat = _TIQMHEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIMin =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Range"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20
                            };
                        Resultat = _TIQMIMin.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.78F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Evaluation"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight =
                                20
                            };
                        Resultat = _TIQMIEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X;
                        _prArea.Y += Resultat.Height + 2;

                        int _col2 = 0;
                        _Columns = 4;
                        // The result grid restarts at the left, 2 units under the header row, two
                        // pairs per row.
                        _Pomiar = _prArea;
                        int count2 = 0;
                        bool hasComment = false;
                        string commentText = "";
                        foreach (ElectricalResult sd in IQM.ElectricalResults)
                        {
                            if (sd != null && sd.Key != null && sd.Value != null)
                            {
                                SizeF prosize = Resultat;
                                if (_col2 == 0)
                                {
                                    _Pomiar.X = printableArea.X;
                                }
                                else if (_col2 < _Columns)
                                {
                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                }
                                else
                                {
                                    _Pomiar.X = printableArea.X;
                                    if (_Pnheight > Resultat.Height &&
                                        _Pnheight > prosize.Height)
                                    {
                                        _Pomiar.Y += _Pnheight;
                                        _Pheight += _Pnheight;
                                    }
                                    else if (prosize.Height > Resultat.Height)
                                    {
                                        _Pomiar.Y += prosize.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    else
                                    {
                                        _Pomiar.Y += Resultat.Height;
                                        _Pheight += _Pnheight;
                                    }

                                    _Pnheight = 0;
                                    _col2 = 0;
                                }

                                string _QMKey = sd.Key;
                                // The status is translated through DefaultValues. For "Status"
                                // results, the raw value is used when the translation is empty.
                                string _QMValue = _lang.ReadValue("DefaultValues", sd.Value);

                                // The five localized element labels are read from DefaultValues.
                                // They serve both as the printed row labels and as the keys to
                                // ignore when collecting the comment.
                                string[] elementLabels = new string[5];
                                elementLabels[0] = _lang.ReadValue("DefaultValues", "PowerPlug");
                                elementLabels[1] = _lang.ReadValue("DefaultValues", "Wires");
                                elementLabels[2] = _lang.ReadValue("DefaultValues", "Housing");
                                elementLabels[3] = _lang.ReadValue("DefaultValues", "MechanicalElements");
                                elementLabels[4] = _lang.ReadValue("DefaultValues", "SeciurityElements");
                                // A "Status" result becomes five rows, one per element label, each
                                // showing the same status value. One Status result gives count2 5;
                                // two Status results give 10 rows, the second five repeating the
                                // labels.
                                if (_QMKey == "Status")
                                {
                                    if (_QMValue=="")
                                    {
                                        _QMValue = sd.Value;
                                    }
                                    if (_QMKey == "Status")
                                    {
                                        // Each pass prints one pair in the current cell and then
                                        // works out the position for the next pair.
                                        for (int xVar = 0; xVar < 5; xVar++)
                                        {
                                            PrintEngine.DocumentElements.PrintableTextCell _TIQME1 =
                                                new PrintEngine.DocumentElements.PrintableTextCell(elementLabels[xVar], Color.White, Color.Black)
                                                {
                                                    Font = new Font("Arial", _Font10),
                                                    MaxWidth = printableArea.Width / _Columns + 20
                                                };
                                            Resultat = _TIQME1.Print(g, _Pomiar, out bx);
                                            g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.25f);
                                            PrintEngine.DocumentElements.PrintableTextCell _TIQMV1 =
                                                new PrintEngine.DocumentElements.PrintableTextCell(_QMValue, Color.White, Color.Black)
                                                {
                                                    Font = new Font("Arial", _Font10),
                                                    MaxWidth = printableArea.Width / _Columns - 20
                                                };
                                            _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                                            prosize = _TIQMV1.Print(g, _Pomiar, out bx);

                                            if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                                _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                                            _col2 += 2;
                                            g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 137, 17.25f);
                                            count2++;
                                            // The next position is worked out right after each
                                            // pair. With two pairs per row the five rows land
                                            // left, right, left, right, left, so the fifth leaves
                                            // the right half of the third row empty.
                                            if (sd != null && sd.Key != null && sd.Value != null)
                                            {
                                                SizeF prosize2 = Resultat;
                                                if (_col2 == 0)
                                                {
                                                    _Pomiar.X = printableArea.X;
                                                }
                                                else if (_col2 < _Columns)
                                                {
                                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                                }
                                                else
                                                {
                                                    _Pomiar.X = printableArea.X;
                                                    if (_Pnheight > Resultat.Height &&
                                                        _Pnheight > prosize2.Height)
                                                    {
                                                        _Pomiar.Y += _Pnheight;
                                                        _Pheight += _Pnheight;
                                                    }
                                                    else if (prosize2.Height > Resultat.Height)
                                                    {
                                                        _Pomiar.Y += prosize2.Height;
                                                        _Pheight += _Pnheight;
                                                    }
                                                    else
                                                    {
                                                        _Pomiar.Y += Resultat.Height;
                                                        _Pheight += _Pnheight;
                                                    }

                                                    _Pnheight = 0;
                                                    _col2 = 0;
                                                }

                                            }
                                        }
                                    }
                                }
                                else if (!elementLabels.Contains(_QMKey))
                                {
                                    // Keys that are neither "Status" nor a localized element label
                                    // become the comment, and the last one wins. Results keyed by
                                    // an element label print nothing here.
                                    hasComment = true;
                                    commentText = _QMKey;
                                }
                            }
                        }
                        // A single Status result gives count2 5, so this always closes the empty
                        // right half of its third row with blank boxes at fixed coordinates.
                        if (count2 % 2 != 0)
                        {
                            g.DrawRectangle(Pens.Black, 413.75F, _Pomiar.Y - 0.25F, 176.5f, 17.5f);
                            g.DrawRectangle(Pens.Black, 590.5F, _Pomiar.Y - 0.25F, 136.75f, 17.5f);
                            _col++;
                        }

                        // The comment row is laid out as in the other overload: one 17.5 row
                        // lower, at x 100, with boxes as tall as the comment text.
                        if (hasComment)
                        {
                            _Pomiar.X = 100;
                            _Pomiar.Y += 17.5f;

                            PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Comments"), Color.White,
                                                                                           Color.Black)
                                        {
                                            Font = new Font("Arial", _Font10),
                                            MaxWidth = printableArea.Width / _Columns + 20
                                        };
                            Resultat = _TIQME.Print(g, _Pomiar, out bx);
                            float x1 = _Pomiar.X;
                            float y1 = _Pomiar.Y;

                            PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                new PrintEngine.DocumentElements.PrintableTextCell(commentText, Color.White,
                                                                                   Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxWidth = printableArea.Width - Resultat.Width - 120
                                };
                            _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                            Resultat = _TIQMV.Print(g, _Pomiar, out bx);

                            if (_Pnheight < Resultat.Height)
                                _Pnheight = Resultat.Height;
                            _col2 += 2;

                            g.DrawRectangle(Pens.Black, x1, y1, 177, Resultat.Height);
                            g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, printableArea.Width - 176.75f, Resultat.Height);
                        }

                        // The next section starts at the top of the last row plus its tallest cell
                        // or the comment's height.
                        _Yn = _Pomiar.Y + _Pnheight;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;
                    }
                }

                #endregion

                #region Pomiary

                // The same measurement filter: types other than rcd, visualinspection and power,
                // compared in lower case.
                List<ElectricalTest> _testM = null;
                if (_test != null && _test.ElectricalTests != null)
                    _testM =
                        _test.ElectricalTests.Where(
                            t => t.Type.ToLower() != "rcd" && t.Type.ToLower() != "visualinspection" && t.Type.ToLower() != "power").ToList();
                if (_testM != null && _testM.Count > 0)
                {
                    PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Measurements"), this.HeaderBackgroundColor, this.HeaderForegroundColor)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20,
                                UseBorder = true
                            };
                    Resultat = _TIQM.Print(g, _prArea, out bx);
                    _Yn += Resultat.Height;

                    _prArea.Y = _Yn;
                    _prArea.X = printableArea.X;

                    _Pnheight = 0;
                    PrintEngine.DocumentElements.PrintableTextCell _MLName =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "MeasurementType"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLName.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                    _prArea.X = printableArea.X + printableArea.Width * 0.28F;
                    PrintEngine.DocumentElements.PrintableTextCell _MLValue =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Result"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLValue.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                    _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                    PrintEngine.DocumentElements.PrintableTextCell _MLLimit =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Limit"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLLimit.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                    _prArea.X = printableArea.X + printableArea.Width * 0.78F;
                    PrintEngine.DocumentElements.PrintableTextCell _MLEval =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Evaluation"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxHeight = 19
                        };
                    Resultat = _MLEval.Print(g, _prArea, out bx);
                    g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                    _prArea.X = printableArea.X;
                    _prArea.Y += Resultat.Height + 2;

                    foreach (ElectricalTest _m in _testM)
                    {
                        if (_m != null)
                        {
                            string _testmName = _lang.ReadValue("Translations", _m.Type);

                            if (String.IsNullOrEmpty(_testmName))
                            {
                                _testmName = _m.Type;
                            }


                            string _testmValue = _lang.ReadValue("ValueTranslations", _m.MainResult);
                            if (String.IsNullOrEmpty(_testmValue))
                            {
                                _testmValue = _m.MainResult;
                            }

                            string _testmlimit = _m.MainLimit;
                            string _testmevaluation = _lang.ReadValue("DefaultValues",
                                                                      _m.Evaluation.ToString());

                            _prArea.X = printableArea.X;
                            PrintEngine.DocumentElements.PrintableTextCell _TM =
                                new PrintEngine.DocumentElements.PrintableTextCell(_testmName, Color.White, Color.Black)
                                {
                                    Font = new Font("Arial", _Font10),
                                    MaxHeight = 20
                                };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                            _prArea.X = printableArea.X + printableArea.Width * 0.28F;
                            _TM = new PrintEngine.DocumentElements.PrintableTextCell(_testmValue, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                            _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                            _TM = new PrintEngine.DocumentElements.PrintableTextCell(_testmlimit, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 178, 20);

                            _prArea.X = printableArea.X + printableArea.Width * 0.78F;
                            _TM = new PrintEngine.DocumentElements.PrintableTextCell(_testmevaluation, Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                            Resultat = _TM.Print(g, _prArea, out bx);
                            g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 138, 20);

                            _prArea.Y += 20;
                        }
                    }
                }

                #endregion

                #region Power

                _prArea.X = printableArea.X;
                // _Yn is synced to the cursor again, because the measurement rows moved only
                // _prArea.Y.
                _Yn = _prArea.Y;

                int printedPairCount = 0;
                if (_test != null && _test.ElectricalTests != null)
                {
                    // The power block has the same layout as in the other overload; only its
                    // verdict row differs.
                    if (_test.ElectricalTests.Where(t => t.Type.ToLower() == "power").FirstOrDefault() != null)
                    {
                        _Pheight = 0;
                        _prArea.X = printableArea.X;
                        ElectricalTest IQM =
                            _test.ElectricalTests.Where(t => t.Type.ToLower() == "power").FirstOrDefault();
                        PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                                new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "FunctionalTest"), this.HeaderBackgroundColor, this.HeaderForegroundColor)
                                {
                                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                                    MaxHeight = 20,
                                    UseBorder = true
                                };
                        Resultat = _TIQM.Print(g, _prArea, out bx);
                        _Yn += Resultat.Height;

                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _Pnheight = 0;

                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHLimit =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "MeasurementType"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMHLimit.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.28F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMHEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Result"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMHEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.5F;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIMin =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "MeasurementType"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMIMin.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 177, 20);

                        _prArea.X = printableArea.X + printableArea.Width * 0.78F + 1;
                        PrintEngine.DocumentElements.PrintableTextCell _TIQMIEval =
                            new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Result"), Color.White, Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxHeight = 20
                            };
                        Resultat = _TIQMIEval.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _prArea.X, _prArea.Y, 137, 20);

                        _prArea.X = printableArea.X;
                        _prArea.Y += Resultat.Height + 2;

                        int _col2 = 0;
                        _Columns = 4;
                        _Pomiar = _prArea;
                        foreach (ElectricalResult _sd in IQM.ElectricalResults)
                        {
                            if (_sd != null && _sd.Key != null && _sd.Value != null)
                            {
                                SizeF prosize = Resultat;
                                if (_col2 == 0)
                                {
                                    _Pomiar.X = printableArea.X;
                                }
                                else if (_col2 < _Columns)
                                {
                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                }
                                else
                                {
                                    _Pomiar.X = printableArea.X;

                                    if (prosize.Height > Resultat.Height)
                                    {
                                        _Pomiar.Y += prosize.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    else
                                    {
                                        _Pomiar.Y += Resultat.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    _col2 = 0;
                                }

                                string _QMKey = _sd.Key;
                                // Only "Clamp" is translated; other keys and all values print as
                                // stored.
                                if (_QMKey == "Clamp")
                                {
                                    _QMKey = _lang.ReadValue("Translations", _sd.Key);
                                }
                                string _QMValue = _sd.Value;

                                PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMKey, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns + 20
                                    };
                                Resultat = _TIQME.Print(g, _Pomiar, out bx);
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.5f);
                                PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMValue, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns - 20
                                    };
                                printedPairCount++;

                                _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                                prosize = _TIQMV.Print(g, _Pomiar, out bx);
                                if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                    _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                                _col2 += 2;
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 137, 17.5f);
                            }
                        }


                        // _Yn is left at the top of the last power result row.
                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _prArea.X = printableArea.X + printableArea.Width * 0F;
                        // An odd pair count draws blank boxes over the right half of the last row
                        // and moves _Pomiar.Y one 17.5 row down.
                        if (printedPairCount % 2 != 0)
                        {
                            _Pomiar.Y += 17.5f;
                            _Pomiar.X = 414;
                            g.DrawRectangle(Pens.Black, _Pomiar.X - 0.5F, _Pomiar.Y - 17.5F, 177, 17.5f);
                            g.DrawRectangle(Pens.Black, _Pomiar.X + 176.5F, _Pomiar.Y - 17.5F, 136.75f, 17.5f);
                        }

                        // The verdict label sits at x 100 in a 313.5 wide box.
                        _Pomiar.X = 100;
                        PrintEngine.DocumentElements.PrintableTextCell _RCDQM =
                             new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "VisualInspectionEvaluation"), Color.White,
                                                                                Color.Black)
                            {
                                Font = new Font("Arial", _Font10, FontStyle.Bold),
                                MaxWidth =
                                printableArea.Width / 2

                            };
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        // Unlike the other overload, this verdict row shows the visual inspection
                        // test's own evaluation. Without such a test, the overall test evaluation
                        // is shown instead.
                        ElectricalTest idTest = _test.ElectricalTests.Where(t => (t.Type.ToLower() == "visualinspection" || t.Type.ToLower() == "test wizualny")).FirstOrDefault();
                        _RCDQM = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue(idTest != null ? idTest.Evaluation.ToString() : _test.Evaluation.ToString()), Color.White,
                                                                                  Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxWidth = printableArea.Width / 2

                        };

                        _Pomiar.X = _Pomiar.X + 313.5f;
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        if (_Pnheight < Resultat.Height)
                            _Pnheight = Resultat.Height;
                        _col2 += 2;
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        _Pomiar.Y += 17.5f;

                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _prArea.X = printableArea.X + printableArea.Width * 0F;
                    }
                }


                #endregion

                #region Rcd

                if (_test != null && _test.ElectricalTests != null)
                {
                    // The RCD block has the same layout and translations as in the other overload.
                    if (_test.ElectricalTests.Where(t => t.Type.ToLower() == "rcd").FirstOrDefault() != null)
                    {
                        _Pheight = 0;

                        ElectricalTest IQM =
                            _test.ElectricalTests.Where(t => t.Type.ToLower() == "rcd").FirstOrDefault();
                        PrintEngine.DocumentElements.PrintableTextCell _TIQM =
                            new PrintEngine.DocumentElements.PrintableTextCell("RCD", this.HeaderBackgroundColor, this.HeaderForegroundColor)
                            {
                                Font = new Font("Arial", _Font10),
                                MaxHeight = 20
                            };
                        Resultat = _TIQM.Print(g, _prArea, out bx);
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.5f);

                        _Yn += Resultat.Height;

                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        int _col2 = 0;
                        _Columns = 4;
                        _Pomiar = _prArea;
                        _Pnheight = 0;
                        // Pairs continue to be counted on top of the power count.
                        foreach (ElectricalResult _sd in IQM.ElectricalResults)
                        {
                            if (_sd != null && _sd.Key != null && _sd.Value != null)
                            {
                                SizeF prosize = Resultat;
                                if (_col2 == 0)
                                {
                                    _Pomiar.X = printableArea.X;
                                }
                                else if (_col2 < _Columns)
                                {
                                    _Pomiar.X = printableArea.X + printableArea.Width / _Columns * _col2;
                                }
                                else
                                {
                                    _Pomiar.X = printableArea.X;
                                    if (prosize.Height > Resultat.Height)
                                    {
                                        _Pomiar.Y += prosize.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    else
                                    {
                                        _Pomiar.Y += Resultat.Height;
                                        _Pheight += _Pnheight;
                                    }
                                    _col2 = 0;
                                }

                                // Translated keys and values, with no fallback to the raw text.
                                string _QMKey = _lang.ReadValue("Translations", _sd.Key);
                                string _QMValue = _lang.ReadValue("DefaultValues", _sd.Value);

                                PrintEngine.DocumentElements.PrintableTextCell _TIQME =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMKey, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns + 20
                                    };
                                Resultat = _TIQME.Print(g, _Pomiar, out bx);
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 177, 17.5f);
                                PrintEngine.DocumentElements.PrintableTextCell _TIQMV =
                                    new PrintEngine.DocumentElements.PrintableTextCell(_QMValue, Color.White,
                                                                                       Color.Black)
                                    {
                                        Font = new Font("Arial", _Font10),
                                        MaxWidth = printableArea.Width / _Columns - 20
                                    };
                                printedPairCount++;

                                _Pomiar.X = _Pomiar.X + printableArea.Width / _Columns + 20;

                                prosize = _TIQMV.Print(g, _Pomiar, out bx);
                                if (_Pnheight < (Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height))
                                    _Pnheight = Resultat.Height > prosize.Height ? Resultat.Height : prosize.Height;
                                _col2 += 2;
                                g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 137, 17.5f);

                            }
                        }

                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        if (printedPairCount % 2 != 0)
                        {
                            _Pomiar.Y += 17.5f;
                            _Pomiar.X = 414;
                            g.DrawRectangle(Pens.Black, _Pomiar.X - 0.5F, _Pomiar.Y - 17.5F, 177, 17.5f);
                            g.DrawRectangle(Pens.Black, _Pomiar.X + 176.5F, _Pomiar.Y - 17.5F, 137, 17.5f);
                        }

                        _Pomiar.X = 100;
                        PrintEngine.DocumentElements.PrintableTextCell _RCDQM =
                             new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "VisualInspectionEvaluation"), Color.White,
                                                                                Color.Black)
                             {
                                 Font = new Font("Arial", _Font10, FontStyle.Bold),
                                 MaxWidth = printableArea.Width / 2

                             };
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        // In the RCD verdict row the overall test evaluation is shown, looked up
                        // by its enum name as a single key.
                        _RCDQM = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue(_test.Evaluation.ToString()), Color.White,
                                                                                  Color.Black)
                        {
                            Font = new Font("Arial", _Font10, FontStyle.Bold),
                            MaxWidth = printableArea.Width / 2

                        };
                        _Pomiar.X = _Pomiar.X + 313.5f;
                        Resultat = _RCDQM.Print(g, _Pomiar, out bx);
                        if (_Pnheight < Resultat.Height)
                            _Pnheight = Resultat.Height;
                        _col2 += 2;
                        g.DrawRectangle(Pens.Black, _Pomiar.X, _Pomiar.Y, 313.5f, 17.5f);

                        _Pomiar.Y += 17.5f;

                        _Yn = _Pomiar.Y;
                        _prArea.Y = _Yn;
                        _prArea.X = printableArea.X;

                        _prArea.X = printableArea.X + printableArea.Width * 0F;
                        // 35 units, the same two 17.5 rows as in the other overload, separate the
                        // RCD block from the summary.
                        _prArea.Y += 35f;
                    }
                }

                #endregion

                #region Ustalenia

                // Summary block, with the same null handling for the meter and inspector.
                string pMeterName = _test.Meter != null ? _test.Meter.Name : "";
                string pMeterSN = _test.Meter != null ? _test.Meter.SerialNo : "";
                if (_test.Meter != null)
                {
                    string pMeterType = _test.Meter.Type;
                }
                _prArea.Y += 20;

                string Tester = _test.Inspector != null ? _test.Inspector.Name : "";
                string Signature = "................................";
                string zdate = "n/a";

                string tdate = "n/a";
                string Cycle = null;
                // Here tdate receives the test date and zdate the retest date, the reverse of the
                // other overload. The cells below print tdate beside TestDate and zdate beside
                // ReTestDate, so the page shows the same dates.
                if (_test.Date.HasValue)
                {
                    int m = 0;
                    var date = _test.Date.Value;
                    tdate = date.ToShortDateString();
                    if (_node != null && _node.Values != null)
                    {
                        Cycle = _node.Values.Where(x => x.Key == "Cycle").Select(x => x.Value).FirstOrDefault();
                    }
                    if (!string.IsNullOrWhiteSpace(Cycle) && int.TryParse(Cycle, out m))
                    {
                        date = _test.Date.Value;
                        date = date.AddMonths(m);
                        // Cycle "6" gives a retest date six months after the test date. A Cycle
                        // that does not parse leaves "n/a".
                        zdate = date.ToShortDateString();
                    }
                }
                string _EvaluationOA = _lang.ReadValue("DefaultValues", _test.Evaluation.ToString());
                _prArea.X = printableArea.X + printableArea.Width * 0F;
                PrintEngine.DocumentElements.PrintableTextCell _Table =
                        new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Measurer"), Color.White, Color.Black)
                        {
                            Font = new Font("Arial", _Font10),
                            MaxHeight = 20
                        };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(pMeterName, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);
                // The serial number prints only when the meter has a name, 2 units after the
                // name's measured width.
                if (!string.IsNullOrEmpty(pMeterName))
                {

                    _prArea.X += Resultat.Width + 2;
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(" (SN: " + pMeterSN + ")", Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);
                }


                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "TestDate"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(tdate, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);


                _prArea.Y += 20;
                _prArea.X = printableArea.X + printableArea.Width * 0F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Inspector"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(Tester, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MetersGrid", "Cycle"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;
                // Prints the raw Cycle text, null when there is no test date or no Cycle value.
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(Cycle, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.Y += 20;
                _prArea.X = printableArea.X + printableArea.Width * 0F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty,
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("ReTestDate"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(zdate, Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.Y += 20;
                _prArea.X = printableArea.X + printableArea.Width * 0F;

                // The approval row appears only when checkSet contains "FieldApproved" exactly.
                if (_settings.Contains("FieldApproved"))
                {
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "Approved"), Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);

                    _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(Signature, Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);
                }
                else
                {
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);


                    _prArea.X = printableArea.X + printableArea.Width * 0.25F;
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(string.Empty, Color.White, Color.Black)
                    {
                        Font = new Font("Arial", _Font10),
                        MaxHeight = 20
                    };
                    Resultat = _Table.Print(g, _prArea, out bx);
                }


                _prArea.X = printableArea.X + printableArea.Width * 0.6F;
                _Table = new PrintEngine.DocumentElements.PrintableTextCell(_lang.ReadValue("MainReportGrid", "OverallEvaluation"),
                                                                            Color.White, Color.Black)
                {
                    Font = new Font("Arial", _Font10, FontStyle.Bold),
                    MaxHeight = 20
                };
                Resultat = _Table.Print(g, _prArea, out bx);

                _prArea.X = printableArea.X + printableArea.Width * 0.85F;

                Color co = Color.Black;
                // Red or green verdict at 15 points only for App.SoftwareInstance.GTXService;
                // black at 10 points otherwise.
                if (App.Instance == App.SoftwareInstance.GTXService)
                {
                    switch (_test.Evaluation)
                    {
                        case Evaluation.FAIL:
                            co = this.FailColor;
                            break;
                        case Evaluation.PASS:
                            co = this.PassColor;
                            break;
                    }
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(_EvaluationOA, Color.White, co)
                    {
                        Font = new Font("Arial", _Font15, FontStyle.Bold),
                        MaxHeight = 25
                    };
                }
                else
                {
                    _Table = new PrintEngine.DocumentElements.PrintableTextCell(_EvaluationOA, Color.White, co)
                    {
                        Font = new Font("Arial", _Font10, FontStyle.Bold),
                        MaxHeight = 20
                    };
                }

                Resultat = _Table.Print(g, _prArea, out bx);
                _prArea.Y += _Table.MaxHeight;

                #endregion


                PrintingFinished = true;
                // The stored report number advances only after a real print is fully drawn. A
                // preview, or a print that fails inside the try block, leaves it unchanged, so the
                // next print shows the same number.
                if (IsPrint)
                {
                    AddRaportIndex();
                }
                return titleSize;
            }
            catch (Exception ex)
            {
                // On failure the counter is not advanced, an empty size is returned and the page
                // is reported finished.
                Logger.LogError(ex);
                PrintingFinished = true;
                return new SizeF();
            }
        }

        /// <summary>
        /// Adds 1 to the stored RaportPatIndex and saves, so "41" becomes "42". A missing or
        /// non-numeric value is left as it is, and any exception is logged rather than thrown, so a
        /// failed increment never stops printing.
        /// </summary>
        protected void AddRaportIndex()
        {
            try
            {
                // Reads the same row GetRaportIndex prints from, so the page just drawn showed the
                // value from before this increment.
                var con = SettingsDBContext.GetSettingsContext();
                var item = con.Settings.Where(x => x.Key == "RaportPatIndex").FirstOrDefault();
                if (item != null)
                {
                    int v = 0;
                    if (int.TryParse(item.Value, out v))
                    {
                        // int.Parse runs on the same string TryParse just accepted, so it yields
                        // the same number already in v.
                        item.Value = (int.Parse(item.Value) + 1).ToString();
                    }
                }
                // Saving runs even when no row was found or nothing changed.
                con.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
    }
}
