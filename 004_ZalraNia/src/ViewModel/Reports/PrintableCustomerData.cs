/*
 * Draws a report block with a title bar above two side-by-side columns, customer values on the
 * left and contractor values on the right, each under a bordered header and inside a black frame.
 * Both Print overloads take the same path: title, the two headers, the customer rows, the
 * contractor rows, then frames whose height follows the taller column. The customer loop carries
 * state from row to row (isCity, zipCodePrinted, cityWidth, txtRec, FieldSizeTitle) so that zip
 * code and city share one line, the second placed after the width of the first. Row keys and the
 * words they are compared with both go through LangProvider, so matching happens on translated
 * text. Each call prints the whole block and reports it finished.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using ZalraNia.Model.Structure;
using ZalraNia.View;
using System.Drawing;
using PrintEngine.DocumentElements;
using ZalraNia.Helpers.Tools;

namespace ZalraNia.ViewModel.Reports
{
    /// <summary>
    /// Keeps the language provider, the two trees and the title given at construction; neither
    /// Print overload assigns them, so repeated calls draw the same block.
    /// </summary>
    internal class PrintableCustomerData : PrintableObject
    {

        /// <summary>
        /// Used three ways: to read the two header labels from the "MainReportGrid" section, to
        /// translate each row key, and to translate the words those keys are compared against.
        /// </summary>
        private LangProvider _lang;
        /// <summary>
        /// Its Values fill the left column, one row per value, in stored order or in the Id order
        /// built in Print.
        /// </summary>
        internal Tree Customer { get; set; }
        /// <summary>
        /// Its Values fill the right column; each value may hold several lines separated by '\n'.
        /// </summary>
        internal Tree User { get; set; }
        /// <summary>
        /// Each Print declares a local also named Title, so this field is read there as this.Title.
        /// </summary>
        private string Title;

        /// <summary>
        /// Stores the arguments without checks; a null Customer or UserData only fails later, when
        /// Print reads its Values.
        /// </summary>
        public PrintableCustomerData(LangProvider Lang, Tree Customer, Tree UserData, string title)
        {
            this.Customer = Customer;
            this.User = UserData;
            _lang = Lang;
            Title = title;
        }

        /// <summary>
        /// Prints the report title centred on a light blue cell. Below it go the customer and
        /// contractor headers, the two value columns and a frame around each column. Returns a size
        /// whose height reaches where the next content begins, with width from the title cell.
        /// </summary>
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished)
        {
            // Result is first overwritten by the title cell's size, so its Width is the title's;
            // only its Height is replaced at the end.
            SizeF Result = new SizeF();
            int FontSize = 10;
            // MaxHeight 3 * 7 caps the title cell at 21 units high.
            PrintableTextCell Title = new PrintableTextCell(this.Title, Color.LightBlue)
            {
                Font = new Font("Arial", 11, FontStyle.Bold),
                MaxHeight = 3 * 7,
                UseCenterOfArea = true,
            };
            float y = printableArea.Y;
            bool _PrintingFinished;
            Result = Title.Print(g, printableArea, out _PrintingFinished);
            // y tracks the next free vertical position and moves down only after each header band
            // is printed.
            y += Result.Height + 5;

            PrintableTextCell TextCustomerCell = new PrintableTextCell(_lang.ReadValue("MainReportGrid", "CustomerLabel"), Color.LightBlue)
            {
                Font = new Font("Arial", FontSize, FontStyle.Bold),
                MaxHeight = 20,
                MaxWidth = printableArea.Width / 2,
                UseBorder = true,
            };
            // A copy of the whole area; MaxWidth keeps the header to the left half, and the copy
            // is moved right later for the contractor header.
            RectangleF TextCustomerRect = printableArea;
            TextCustomerRect.Y = y;
            SizeF FieldSizeTitle = TextCustomerCell.Print(g, TextCustomerRect, out _PrintingFinished);
            // Top edge of both frames: 3 units below the customer header. The right frame reuses
            // this Y, not one taken from the contractor header.
            RectangleF TextCustomerContornRect = TextCustomerRect;
            TextCustomerContornRect.Y += FieldSizeTitle.Height + 3;

            PrintableTextCell TextContractorCell = new PrintableTextCell(_lang.ReadValue("MainReportGrid", "ContractorLabel"), Color.LightBlue)
            {
                Font = new Font("Arial", FontSize, FontStyle.Bold),
                MaxHeight = 20,
                MaxWidth = printableArea.Width / 2,
                UseBorder = true,
            };

            // Moves the rectangle to the middle; with X 50 and Width 700 the contractor header
            // starts at 400. The contractor rows and the right frame also start at this X.
            TextCustomerRect.X = TextCustomerRect.X + TextCustomerRect.Width / 2;
            FieldSizeTitle = TextContractorCell.Print(g, TextCustomerRect, out _PrintingFinished);

            // Only its X is used later, as the left edge of the right frame.
            RectangleF TextContractorContornRect = TextCustomerRect;
            // The row area starts below the contractor header, using that header's height plus 5.
            y += FieldSizeTitle.Height + 5;

            // TextCustomerRect now sits at the middle X and the first row's Y; both TexRect and
            // contratorRecto start as copies of it.
            TextCustomerRect.Y = y;
            RectangleF TexRect = TextCustomerRect;
            bool isCity = false;
            bool zipCodePrinted = false;
            // This starting value is never read: the zip-after-city branch needs isCity, and
            // isCity is set in the same branch that stores the printed city width here.
            float cityWidth = TexRect.X;
            float YY = TexRect.Y;

            long zipCodeId = 0, cityId = 0;
            // Stored order, used unless the swap below applies.
            TreeValue[] customerValues = Customer.Values.ToArray();

            // If there is no "City" row, FirstOrDefault returns null and reading Id throws. The
            // empty catch then leaves the rows in their stored order, and the loop still copes
            // with city-before-zip through isCity and cityWidth.
            try
            {
                // These lookups match the raw keys "City", "Zip code" and "ZipCode", not
                // translated text as the loop does. When both zip spellings exist, the "ZipCode"
                // row's Id is the one kept.
                cityId = Customer.Values.Where(x => x.Key.Equals("City")).FirstOrDefault().Id;
                if (Customer.Values.Any(x => x.Key.Equals("Zip code")))
                {
                    zipCodeId = Customer.Values.Where(x => x.Key.Equals("Zip code")).FirstOrDefault().Id;
                }
                if (Customer.Values.Any(x => x.Key.Equals("ZipCode")))
                {
                    zipCodeId = Customer.Values.Where(x => x.Key.Equals("ZipCode")).FirstOrDefault().Id;
                }

                // When the zip code's Id is above the city's, the rows are printed sorted by Id
                // with those two Ids taken as swapped. The zip code then comes before the city, so
                // the loop below prints the postcode first and the city after it on the same line.
                // The customer's own values are left as they are.
                if (zipCodeId > cityId)
                {
                    // Example: City has Id 5 and ZipCode Id 7 among rows 1 to 8. Zip sorts with
                    // key 5 and city with key 7, giving 1-4, zip, 6, city, 8. OrderBy is stable,
                    // so rows with equal keys keep their stored order.
                    customerValues = Customer.Values.OrderBy(n => n.Id == zipCodeId ? cityId : n.Id == cityId ? zipCodeId : n.Id).ToArray();
                }
            }
            catch
            {
            }
            // Only txtRec.Width is read, by the city-after-zip branch; that branch needs
            // zipCodePrinted, so by then the width holds the printed zip code's width.
            SizeF txtRec = FieldSizeTitle;
            foreach (var row in customerValues)
            {
                float YSize = 0;
                // Each row begins at the left edge, since TexRect was copied from the middle X and
                // the spacer cell below moves it again.
                TexRect.X = printableArea.X;
                string tmp = _lang.ReadValue(row.Key);
                string tmpval = row.Value;

                // Name, Address and Phone each take a line of their own, up to half the area wide;
                // an empty value prints nothing.
                if (tmp == _lang.ReadValue("Name") || tmp == _lang.ReadValue("Address") || tmp == _lang.ReadValue("Phone"))
                {
                    if (tmpval != "")
                    {
                        FieldSizeTitle = new PrintableTextCell(tmpval, Color.White)
                        {
                            Font = new Font("Arial", FontSize),
                            MaxWidth = (printableArea.Width / 2)
                        }.Print(g, TexRect, out _PrintingFinished);
                    }
                }
                else if ((tmp == _lang.ReadValue("ZipCode") && tmpval != "") && !isCity)
                {
                    // Zip code first: printed at the left edge, with its width kept so that the
                    // city can follow on the same line.
                    FieldSizeTitle = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    }.Print(g, TexRect, out _PrintingFinished);
                    txtRec.Width = FieldSizeTitle.Width;
                    zipCodePrinted = true;
                }

                else if ((tmp == _lang.ReadValue("ZipCode") && tmpval != "") && isCity)
                {
                    // Zip code after city: with X 50 and a city 80 wide, it prints at 131. X is
                    // then restored, and isCity is cleared so later rows advance normally.
                    PrintableTextCell zipCodeCell = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    };

                    float _x = TexRect.X;
                    TexRect.X += (cityWidth + 1);
                    FieldSizeTitle = zipCodeCell.Print(g, TexRect, out _PrintingFinished);
                    TexRect.X = _x;
                    txtRec.Width = FieldSizeTitle.Width;
                    isCity = false;
                }
                else if (tmp == _lang.ReadValue("City") && zipCodePrinted && tmpval != "")
                {
                    // City after a printed zip code: placed one unit right of the zip code's
                    // width, on the same Y.
                    PrintableTextCell cityCell = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    };
                    float _x1 = TexRect.X;
                    TexRect.X += (txtRec.Width + 1);
                    FieldSizeTitle = cityCell.Print(g, TexRect, out _PrintingFinished);
                    TexRect.X = _x1;
                }
                else if (tmp == _lang.ReadValue("City") && !zipCodePrinted && tmpval != "")
                {
                    // City first: printed at the left edge with no line advance, so the zip code
                    // row can sit beside it, starting from cityWidth.
                    FieldSizeTitle = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    }.Print(g, TexRect, out _PrintingFinished);
                    isCity = true;
                    cityWidth = FieldSizeTitle.Width;
                }

                // FieldSizeTitle keeps the last printed size. A row that printed nothing, such as
                // an empty value or an unknown key, still reuses the previous height here.
                if (YSize < FieldSizeTitle.Height)
                    YSize = FieldSizeTitle.Height;
                // An empty bold cell at a quarter of the width with MaxWidth 0. Only its returned
                // height is used, and it can raise the row height.
                PrintableTextCell TitleCell = new PrintableTextCell(string.Empty, Color.White)
                {
                    Font = new Font("Arial", FontSize, FontStyle.Bold),
                    MaxHeight = 20,
                    MaxWidth = 0
                };
                // This X is discarded, since the next row resets X to the left edge.
                TexRect.X = printableArea.X + (printableArea.Width / 4);
                SizeF TitleCellSize = TitleCell.Print(g, TexRect, out _PrintingFinished);
                if (TitleCellSize.Height > FieldSizeTitle.Height)
                    FieldSizeTitle.Height = TitleCellSize.Height;
                if (YSize < FieldSizeTitle.Height)
                    YSize = FieldSizeTitle.Height;


                // Line advance. With zip first, the zip row does not advance, and the city row
                // advances through the first branch. With city first, the city row does not
                // advance because isCity is set, and the zip row advances through the third branch
                // because zipCodePrinted stays false.
                if ((tmp == _lang.ReadValue("Name") || tmp == _lang.ReadValue("Address") || tmp == _lang.ReadValue("Phone") || tmp == _lang.ReadValue("City")) && tmpval != "" && !isCity)
                {
                    TexRect.Y = TexRect.Y + YSize;
                }
                else if (tmp == _lang.ReadValue("City") && zipCodePrinted)
                {
                    TexRect.Y = TexRect.Y + YSize;
                }

                else if (tmp == _lang.ReadValue("ZipCode") && !zipCodePrinted)
                {
                    TexRect.Y = TexRect.Y + YSize;
                }
            }

            float YSize1 = 0;

            // Both frames are half the area wide, since TexRect kept the full area width.
            float ContractorRectWidth = TexRect.Width / 2; ;
            // The contractor column starts at the same Y as the first customer row.
            RectangleF contratorRecto = TextCustomerRect;
            foreach (var row in User.Values)
            {
                float YSize = 0;
                // Each row restarts at the middle X; only Y moves between lines.
                contratorRecto.X = printableArea.X + printableArea.Width / 2; ;
                string tmp = _lang.ReadValue(row.Key);
                string tmpval = row.Value;

                // YSize here is local to each row, and the code after it does not read it.
                if (YSize < FieldSizeTitle.Height)
                    YSize = FieldSizeTitle.Height;
                // Each non-empty piece after splitting on '\n' prints on a line of its own, a
                // quarter of the area wide. Example: "Street 1\nTown" prints two lines. Keys
                // outside the five listed print nothing.
                if (!string.IsNullOrEmpty(tmpval))
                    foreach (var t in tmpval.Split('\n'))
                        if (!string.IsNullOrEmpty(t))
                            if (tmp == _lang.ReadValue("Name") || tmp == _lang.ReadValue("Address") || tmp == _lang.ReadValue("ZipCode") || tmp == _lang.ReadValue("City") || tmp == _lang.ReadValue("Phone"))
                                if (tmpval != "")
                                {
                                    SizeF LineSize = new PrintableTextCell(t, Color.White)
                                    {
                                        Font = new Font("Arial", FontSize),
                                        MaxWidth = (printableArea.Width / 4)
                                    }.Print(g, contratorRecto, out _PrintingFinished);
                                    // FieldSizeTitle.Height only grows here, so YSize1 adds the
                                    // largest height seen so far rather than this row's own
                                    // height.
                                    if (LineSize.Height > FieldSizeTitle.Height)
                                        FieldSizeTitle.Height = LineSize.Height;
                                    if (YSize < FieldSizeTitle.Height)
                                        YSize = FieldSizeTitle.Height;
                                    // The column moves down by the exact height of each printed
                                    // line, not by a shared row height.
                                    contratorRecto.Y = contratorRecto.Y + LineSize.Height;
                                }

                YSize1 += FieldSizeTitle.Height;
            }
            // Subtracting the same value on both sides leaves a plain check of whether the
            // customer column ends lower than the contractor column. Both frames take the taller
            // column's height.
            if (TexRect.Y - (TextCustomerContornRect.Y - 1) > contratorRecto.Y - (TextCustomerContornRect.Y - 1))
            {
                // Height is bottom minus (top - 1). Example: frame top 150, customer bottom 250
                // and contractor bottom 220 give 101. The left frame starts at a fixed x of 100,
                // not at the area's X.
                g.DrawRectangle(Pens.Black, 100, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, TexRect.Y - (TextCustomerContornRect.Y - 1));
                g.DrawRectangle(Pens.Black, TextContractorContornRect.X, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, TexRect.Y - (TextCustomerContornRect.Y - 1));
            }
            else
            {
                g.DrawRectangle(Pens.Black, 100, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, contratorRecto.Y - (TextCustomerContornRect.Y - 1));
                g.DrawRectangle(Pens.Black, TextContractorContornRect.X, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, contratorRecto.Y - (TextCustomerContornRect.Y - 1));
            }

            // The next free position is 5 below the lower column end, then 20 more; with a bottom
            // of 250 that makes y 275.
            if ((TexRect.Y > contratorRecto.Y))
            {
                y = TexRect.Y + 5;
            }
            else
            {
                y = contratorRecto.Y + 5;
            }
            y = y + 20;
            TextCustomerRect.Y = y;
            TextCustomerRect.X = printableArea.X;
            TexRect = TextCustomerRect;
            TexRect.X = printableArea.X;

            // Height from the top of the area down to the next free position. Example: area.Y 40
            // and y 275 give 235.
            Result.Height = y - printableArea.Y;
            if ((TexRect.Y > contratorRecto.Y))
            {
                y = TexRect.Y + 5;
            }
            else
            {
                y = contratorRecto.Y + 5;
            }

            TextCustomerRect.Y = y;
            TextCustomerRect.X = printableArea.X;
            // The block is always drawn whole in one call; no part is held back for a later call.
            PrintingFinished = true;
            return Result;
        }


        /// <summary>
        /// Same layout as the other overload, but the whole block moves down 37 units, the title is
        /// white and not centred, and a 10-unit gap follows the title.
        /// </summary>
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool IsPrint)
        {

            int FontSize = 10;
            SizeF Result = new SizeF();

            //---------- for Title------------------------------------------------------------------------------------------------------
            printableArea.Y = printableArea.Y + 37;
            // Unlike the other overload, UseCenterOfArea is not set and the background is white.
            PrintableTextCell Title = new PrintableTextCell(this.Title, Color.White)
            {
                Font = new Font("Arial", 11, FontStyle.Bold),
                MaxHeight = 3 * 7
            };
            float y = printableArea.Y;
            bool _PrintingFinished;
            Result = Title.Print(g, printableArea, out _PrintingFinished);
            // A gap of 10 under the title here, where the other overload uses 5.
            y = y + Result.Height + 10;
            //---------- end of code   ----------------------------------------------------------------------------------------------


            //---------- for customer and contractor------------------------------------------------------------------------------
            PrintableTextCell TextCustomerCell = new PrintableTextCell(_lang.ReadValue("MainReportGrid", "CustomerLabel"), Color.LightBlue)
            {
                Font = new Font("Arial", FontSize, FontStyle.Bold),
                MaxHeight = 20,
                MaxWidth = printableArea.Width / 2,
                UseBorder = true,
            };
            RectangleF TextCustomerRect = printableArea;
            TextCustomerRect.Y = y;
            SizeF FieldSizeTitle = TextCustomerCell.Print(g, TextCustomerRect, out _PrintingFinished);
            RectangleF TextCustomerContornRect = TextCustomerRect;
            // Frame top: 3 units below the customer header, shared by both frames.
            TextCustomerContornRect.Y = TextCustomerContornRect.Y + FieldSizeTitle.Height + 3;

            PrintableTextCell TextContractorCell = new PrintableTextCell(_lang.ReadValue("MainReportGrid", "ContractorLabel"), Color.LightBlue)
            {
                Font = new Font("Arial", FontSize, FontStyle.Bold),
                MaxHeight = 20,
                MaxWidth = printableArea.Width / 2,
                UseBorder = true,
            };
            // Move to the middle of the area for the contractor header and the right column.
            TextCustomerRect.X = TextCustomerRect.X + TextCustomerRect.Width / 2;
            FieldSizeTitle = TextContractorCell.Print(g, TextCustomerRect, out _PrintingFinished);

            RectangleF TextContractorContornRect = TextCustomerRect;
            // Rows begin 5 below the contractor header's height.
            y = y + FieldSizeTitle.Height + 5;
            //---------- end of code   ----------------------------------------------------------------------------------------------

            TextCustomerRect.Y = y;
            RectangleF TexRect = TextCustomerRect;
            bool isCity = false;
            bool zipCodePrinted = false;
            // This starting value is replaced by the city width before it is ever read, as in the
            // other overload.
            float cityWidth = TexRect.X;
            float YY = TexRect.Y;

            long zipCodeId = 0, cityId = 0;
            TreeValue[] customerValues = Customer.Values.ToArray();

            try
            {
                // An exception from a missing key or a null Key is swallowed by the empty catch,
                // keeping the stored order.
                cityId = Customer.Values.Where(x => x.Key.Equals("City")).FirstOrDefault().Id;
                if (Customer.Values.Any(x => x.Key.Equals("Zip code")))
                {
                    zipCodeId = Customer.Values.Where(x => x.Key.Equals("Zip code")).FirstOrDefault().Id;
                }
                if (Customer.Values.Any(x => x.Key.Equals("ZipCode")))
                {
                    zipCodeId = Customer.Values.Where(x => x.Key.Equals("ZipCode")).FirstOrDefault().Id;
                }

                // This is the same zip-first order as in the other overload, for this print only.
                if (zipCodeId > cityId)
                {
                    customerValues = Customer.Values.OrderBy(n => n.Id == zipCodeId ? cityId : n.Id == cityId ? zipCodeId : n.Id).ToArray();
                }
            }
            catch
            {
            }

            // Its Width is set only by a printed zip code, and it is read only by the city branch
            // that requires one.
            SizeF txtRec = FieldSizeTitle;
            foreach (var row in customerValues)
            {
                float YSize = 0;
                // Every row begins at the left edge of the area.
                TexRect.X = printableArea.X;
                string tmp = _lang.ReadValue(row.Key);
                string tmpval = row.Value;

                // Single-line fields print at the left edge, half the area wide.
                if (tmp == _lang.ReadValue("Name") || tmp == _lang.ReadValue("Address") || tmp == _lang.ReadValue("Phone"))
                {
                    if (tmpval != "")
                    {
                        FieldSizeTitle = new PrintableTextCell(tmpval, Color.White)
                        {
                            Font = new Font("Arial", FontSize),
                            MaxWidth = (printableArea.Width / 2)
                        }.Print(g, TexRect, out _PrintingFinished);
                    }
                }
                else if ((tmp == _lang.ReadValue("ZipCode") && tmpval != "") && !isCity)
                {
                    // Zip code printed before city: its width lets the city follow on the same
                    // line.
                    FieldSizeTitle = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    }.Print(g, TexRect, out _PrintingFinished);
                    txtRec.Width = FieldSizeTitle.Width;
                    zipCodePrinted = true;
                }

                else if ((tmp == _lang.ReadValue("ZipCode") && tmpval != "") && isCity)
                {
                    // City came first, so the zip code goes to the right of the city width, plus
                    // 1.
                    PrintableTextCell zipCodeCell = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    };
                    float _x = TexRect.X;
                    TexRect.X += (cityWidth + 1);
                    FieldSizeTitle = zipCodeCell.Print(g, TexRect, out _PrintingFinished);
                    TexRect.X = _x;
                    txtRec.Width = FieldSizeTitle.Width;
                    isCity = false;
                }
                else if (tmp == _lang.ReadValue("City") && zipCodePrinted && tmpval != "")
                {
                    // Zip code came first, so the city goes to the right of the zip width, plus 1.
                    PrintableTextCell cityCell = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    };
                    float _x1 = TexRect.X;
                    TexRect.X += (txtRec.Width + 1);
                    FieldSizeTitle = cityCell.Print(g, TexRect, out _PrintingFinished);
                    TexRect.X = _x1;
                }
                else if (tmp == _lang.ReadValue("City") && !zipCodePrinted && tmpval != "")
                {
                    // City before zip code: mark isCity so this row does not advance and the zip
                    // code joins this line.
                    FieldSizeTitle = new PrintableTextCell(tmpval, Color.White)
                    {
                        Font = new Font("Arial", FontSize),
                        MaxWidth = (printableArea.Width / 2)
                    }.Print(g, TexRect, out _PrintingFinished);
                    isCity = true;
                    cityWidth = FieldSizeTitle.Width;
                }
                if (YSize < FieldSizeTitle.Height)
                    YSize = FieldSizeTitle.Height;
                // Spacer cell whose height can only raise the current row height.
                PrintableTextCell TitleCell = new PrintableTextCell(string.Empty, Color.White)
                {
                    Font = new Font("Arial", FontSize, FontStyle.Bold),
                    MaxHeight = 20,
                    MaxWidth = 0
                };
                TexRect.X = printableArea.X + (printableArea.Width / 4);
                SizeF TitleCellSize = TitleCell.Print(g, TexRect, out _PrintingFinished);
                if (TitleCellSize.Height > FieldSizeTitle.Height)
                    FieldSizeTitle.Height = TitleCellSize.Height;
                if (YSize < FieldSizeTitle.Height)
                    YSize = FieldSizeTitle.Height;


                // The same advance rules: a zip and city pair moves down once, on whichever of the
                // two rows comes second.
                if ((tmp == _lang.ReadValue("Name") || tmp == _lang.ReadValue("Address") || tmp == _lang.ReadValue("Phone") || tmp == _lang.ReadValue("City")) && tmpval != "" && !isCity)
                {
                    TexRect.Y = TexRect.Y + YSize;
                }
                else if (tmp == _lang.ReadValue("City") && zipCodePrinted)
                {
                    TexRect.Y = TexRect.Y + YSize;
                }

                else if (tmp == _lang.ReadValue("ZipCode") && !zipCodePrinted)
                {
                    TexRect.Y = TexRect.Y + YSize;
                }
            }

            float YSize1 = 0;
            // Half the area width, shared by both frames.
            float ContractorRectWidth = TexRect.Width / 2; ;

            RectangleF contratorRecto = TextCustomerRect;
            // Contractor values fill the right column from the same starting Y as the customer
            // rows.
            foreach (var row in User.Values)
            {
                float YSize = 0;
                contratorRecto.X = printableArea.X + printableArea.Width / 2; ;
                string tmp = _lang.ReadValue(row.Key);
                string tmpval = row.Value;


                if (YSize < FieldSizeTitle.Height)
                    YSize = FieldSizeTitle.Height;
                // Only the five known keys print, one line for each non-empty piece split on '\n'.
                if (!string.IsNullOrEmpty(tmpval))
                    foreach (var t in tmpval.Split('\n'))
                        if (!string.IsNullOrEmpty(t))
                            if (tmp == _lang.ReadValue("Name") || tmp == _lang.ReadValue("Address") || tmp == _lang.ReadValue("ZipCode") || tmp == _lang.ReadValue("City") || tmp == _lang.ReadValue("Phone"))
                                if (tmpval != "")
                                {
                                    SizeF LineSize = new PrintableTextCell(t, Color.White)
                                    {
                                        Font = new Font("Arial", FontSize),
                                        MaxWidth = (printableArea.Width / 4)
                                    }.Print(g, contratorRecto, out _PrintingFinished);
                                    if (LineSize.Height > FieldSizeTitle.Height)
                                        FieldSizeTitle.Height = LineSize.Height;
                                    if (YSize < FieldSizeTitle.Height)
                                        YSize = FieldSizeTitle.Height;
                                    // Each contractor line moves the column down by its own
                                    // height.
                                    contratorRecto.Y = contratorRecto.Y + LineSize.Height;
                                }

                YSize1 += FieldSizeTitle.Height;
            }
            // Both frames take the height of whichever column ends lower.
            if (TexRect.Y - (TextCustomerContornRect.Y - 1) > contratorRecto.Y - (TextCustomerContornRect.Y - 1))
            {
                g.DrawRectangle(Pens.Black, 100, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, TexRect.Y - (TextCustomerContornRect.Y - 1));
                g.DrawRectangle(Pens.Black, TextContractorContornRect.X, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, TexRect.Y - (TextCustomerContornRect.Y - 1));
            }
            else
            {
                g.DrawRectangle(Pens.Black, 100, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, contratorRecto.Y - (TextCustomerContornRect.Y - 1));
                g.DrawRectangle(Pens.Black, TextContractorContornRect.X, (TextCustomerContornRect.Y) + 0, ContractorRectWidth, contratorRecto.Y - (TextCustomerContornRect.Y - 1));
            }


            // y becomes 5 below the lower column end, then 20 more are added.
            if ((TexRect.Y > contratorRecto.Y))
            {
                y = TexRect.Y + 5;
            }
            else
            {
                y = contratorRecto.Y + 5;
            }
            y = y + 20;
            TextCustomerRect.Y = y;
            TextCustomerRect.X = printableArea.X;
            TexRect = TextCustomerRect;
            TexRect.X = printableArea.X;

            // From the top of the area, above the 37-unit shift, down to the next content.
            Result.Height = y - printableArea.Y + 37;
            if ((TexRect.Y > contratorRecto.Y))
            {
                y = TexRect.Y + 5;
            }
            else
            {
                y = contratorRecto.Y + 5;
            }

            TextCustomerRect.Y = y;
            TextCustomerRect.X = printableArea.X;
            // Like the other overload, this one always finishes in a single call.
            PrintingFinished = true;
            return Result;
        }
    }
}
