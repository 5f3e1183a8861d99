/*
 * Draws one text cell: the text is measured against the cell's size limits, and only when the
 * measured size fits the offered area are the background, text and optional border drawn and
 * PrintingFinished set true; otherwise nothing is drawn and an empty size is returned. Text is
 * either centred as a whole, or split on curly braces into segments placed one after another on
 * the same line, with braced text drawn at 95% size and lowered. The returned size always comes
 * from measuring the whole text at the base font. Both Print overloads run the same code, and the
 * four-argument one does not use IsPrint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PrintEngine.Controls;

namespace PrintEngine.DocumentElements
{
    public class PrintableTextCell : PrintableObject
    {
        /// <summary>
        /// Raw text, possibly containing brace markers; it is measured whole even when drawn as
        /// segments.
        /// </summary>
        protected string _text;

        /// <summary>
        /// Background and foreground brushes are built once from the constructor colours and reused
        /// on every draw.
        /// </summary>
        private Brush _backgroundBrush;

     
        private Brush _foregroundBrush;

        /// <summary>
        /// When true, the whole text is drawn centred in one call and braces are not parsed.
        /// </summary>
        public bool UseCenterOfArea
        {
            get;
            set;
        }
        public PrintableTextCell(string Text, Color Background, Color Foreground)
        {
            _text = Text;
            _backgroundBrush = new SolidBrush(Background);
            _foregroundBrush = new SolidBrush(Foreground);
            _direction = PrintDirection.Horizontal;
        }

        /// <summary>
        /// Foreground defaults to black.
        /// </summary>
        public PrintableTextCell(string Text, Color Background)
            : this(Text, Background, Color.Black)
        {
        }



        /// <summary>
        /// Segments from the most recent non-centred draw; replaced on each such draw and empty
        /// before the first.
        /// </summary>
        private BlockText[] _texts = new BlockText[0];

        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished)
        {
            RectangleF area;
            SizeF printedArea = new SizeF();
            // Both limits set: measure and draw inside a MaxWidth by MaxHeight box. PrintableRow
            // sets only MaxWidth, so its cells take the next branch.
            if (!float.IsNaN(MaxWidth) && !float.IsNaN(MaxHeight))
            {
                printedArea = g.MeasureString(_text, Font, new SizeF(MaxWidth, MaxHeight), StringFormat.GenericDefault);
                area = new RectangleF(printableArea.X, printableArea.Y, MaxWidth, MaxHeight);
            }
            else if (!float.IsNaN(MaxWidth))
            {
                // Only width limited: the text wraps at MaxWidth and may use the whole offered
                // height.
                printedArea = g.MeasureString(_text, Font, new SizeF(MaxWidth, printableArea.Height), StringFormat.GenericDefault);
                area = new RectangleF(printableArea.X, printableArea.Y, MaxWidth, printableArea.Height);
            }
            else if (!float.IsNaN(MaxHeight))
            {
                printedArea = g.MeasureString(_text, Font, new SizeF(printableArea.Width, MaxHeight), StringFormat.GenericDefault);
                area = new RectangleF(printableArea.X, printableArea.Y, printableArea.Width, MaxHeight);
            }
            else
            {
                // No limits: the text wraps at the offered width rounded to an int, and the cell
                // takes the whole offered area.
                printedArea = g.MeasureString(_text, Font, Convert.ToInt32( printableArea.Size.Width), StringFormat.GenericDefault);
                area = printableArea;
            }

            // The fit test compares the measured text with the offered area, not with the cell
            // box, so a cell whose box is wider than the area still prints if its text fits.
            if (printedArea.Width <= printableArea.Width && printedArea.Height <= printableArea.Height)
            {
                g.FillRectangle(_backgroundBrush, area);
                if (UseCenterOfArea)
                {
                    // Shifts the drawing rectangle right by half the unused width: text 80 wide in
                    // a 200-wide box starts 60 units in.
                    RectangleF centeredArea = new RectangleF(area.X + (area.Width / 2 - printedArea.Width / 2), area.Y, area.Width, area.Height);
                    g.DrawString(_text, Font, _foregroundBrush, centeredArea);
                }
                else
                {
                    StringFormat format = new StringFormat()
                    {
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Near,
                        Trimming = StringTrimming.EllipsisCharacter,
                    };
                    string t = _text;
                    t.Replace("}", "").Replace("{", "");
                    List<BlockText> blockTexts = new List<BlockText>();
                    // Splits the text on braces: for "H{2}O" the loop yields "H" at full size,
                    // then "2" at 95% size marked Far, then "O" at full size once no opening brace
                    // is left, and stops.
                    while (t.Length > 0)
                    {
                        int indexOfStart = t.IndexOf(subStart);

                        // An opening brace at index 0 matches neither branch, so parsing goes
                        // straight to the closing-brace search on the same string.
                        if (indexOfStart > 0)
                        {
                            BlockText texts = new BlockText();
                            texts.text = t.Substring(0, indexOfStart);
                            texts.sizeModife = 1f;
                            texts.positionModife = StringAlignment.Near;
                            blockTexts.Add(texts);
                            // Skips past the opening brace so the closing-brace search below runs
                            // on the braced text.
                            t = t.Substring(indexOfStart + subStart.Length);
                        }
                        else if (indexOfStart == -1)
                        {
                            // No opening brace remains: the rest becomes one full-size segment and
                            // parsing stops.
                            BlockText texts = new BlockText();
                            texts.text = t;
                            texts.sizeModife = 1f;
                            texts.positionModife = StringAlignment.Center;
                            blockTexts.Add(texts);
                            break;
                        }
                        int indexOfEnd = t.IndexOf(subEnd);
                        if (indexOfEnd > 0)
                        {
                            BlockText texts = new BlockText();
                            texts.text = t.Substring(0, indexOfEnd);
                            texts.sizeModife = 0.95f;
                            texts.positionModife = StringAlignment.Far;
                            blockTexts.Add(texts);
                            t = t.Substring(indexOfEnd + subEnd.Length);
                        }
                        else if (indexOfEnd == -1)
                        {
                            // An opening brace with no closing one makes all remaining text a
                            // small, lowered segment: "a{b" gives "a", then "b" at 95% size.
                            BlockText texts = new BlockText();
                            texts.text = t;
                            texts.sizeModife = 0.95f;
                            texts.positionModife = StringAlignment.Far;
                            blockTexts.Add(texts);
                            break;
                        }
                    }
                    _texts = blockTexts.ToArray();

                    // Segments are laid out on one line starting at the cell's top-left corner,
                    // each one further right than the last.
                    PointF currentPrintingStartPoint = printableArea.Location;

                    for (int i = 0; i < _texts.Length; i++)
                    {
                        BlockText text = _texts[i];
                        // Each segment gets its own font, scaled by its size factor: a 10-point
                        // base font gives 9.5 points for braced text.
                        Font drawFont = new System.Drawing.Font(Font.Name, Font.Size * text.sizeModife, Font.Style);
                        SizeF printedSize = g.MeasureString(text.text, drawFont, area.Size, format);

                        float top = currentPrintingStartPoint.Y;
                        if (text.positionModife == StringAlignment.Far)
                        {
                            // Lowers braced segments by 55% of the base font size rounded to an
                            // int: 5.5 rounds to 6 for a 10-point font, and 6.6 to 7 for 12
                            // points.
                            top += Convert.ToInt32(Font.Size * 0.55f);
                        }
                        g.DrawString(text.text, drawFont, _foregroundBrush, new RectangleF(currentPrintingStartPoint.X, top,
                        area.Width, area.Height), format);
                        // The next segment starts after this one's measured width, rounded to an
                        // int.
                        currentPrintingStartPoint.X += Convert.ToInt32(printedSize.Width);
                    }
                }
                
                if (UseBorder)
                {
                    // The border follows the cell box, not the measured text.
                    g.DrawRectangle(Pens.Black, area.X, area.Y, area.Width, area.Height);
                }
                PrintingFinished = true;
                // Returns the whole-text measurement from the first step, so callers see the same
                // size whether or not the text was split.
                return printedArea;
            }
            PrintingFinished = false;
            return new SizeF();
        }


        
       /// <summary>
       /// Markers that open and close a small, lowered segment; both Print overloads use them.
       /// </summary>
       static string subStart = "{";
        static string subEnd="}";
        /// <summary>
        /// Runs the same steps as the three-argument overload; IsPrint is not read.
        /// </summary>
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool IsPrint)
        {
            RectangleF area;
            SizeF printedArea = new SizeF();
            if (!float.IsNaN(MaxWidth) && !float.IsNaN(MaxHeight))
            {
                printedArea = g.MeasureString(_text, Font, new SizeF(MaxWidth, MaxHeight), StringFormat.GenericDefault);
                area = new RectangleF(printableArea.X, printableArea.Y, MaxWidth, MaxHeight);
            }
            else if (!float.IsNaN(MaxWidth))
            {
                printedArea = g.MeasureString(_text, Font, new SizeF(MaxWidth, printableArea.Height), StringFormat.GenericDefault);
                area = new RectangleF(printableArea.X, printableArea.Y, MaxWidth, printableArea.Height);
            }
            else if (!float.IsNaN(MaxHeight))
            {
                printedArea = g.MeasureString(_text, Font, new SizeF(printableArea.Width, MaxHeight), StringFormat.GenericDefault);
                area = new RectangleF(printableArea.X, printableArea.Y, printableArea.Width, MaxHeight);
            }
            else
            {
                printedArea = g.MeasureString(_text, Font, Convert.ToInt32(printableArea.Size.Width), StringFormat.GenericDefault);
                area = printableArea;
            }

            if (printedArea.Width <= printableArea.Width && printedArea.Height <= printableArea.Height)
            {
                g.FillRectangle(_backgroundBrush, area);
                if (UseCenterOfArea)
                {
                    RectangleF centeredArea = new RectangleF(area.X + (area.Width / 2 - printedArea.Width / 2), area.Y, area.Width, area.Height);
                    g.DrawString(_text, Font, _foregroundBrush, centeredArea);
                }
                else
                {
                    StringFormat format = new StringFormat()
                    {
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Near,
                        Trimming = StringTrimming.EllipsisCharacter,
                    };
                    string t = _text;
                    t.Replace("}", "").Replace("{", "");
                    List<BlockText> blockTexts = new List<BlockText>();
                    // Empty text skips this loop and leaves _texts empty, so only the background
                    // and any border appear.
                    while (t.Length > 0)
                    {
                        int indexOfStart = t.IndexOf(subStart);

                        if (indexOfStart > 0)
                        {
                            BlockText texts = new BlockText();
                            texts.text = t.Substring(0, indexOfStart);
                            texts.sizeModife = 1f;
                            texts.positionModife = StringAlignment.Near;
                            blockTexts.Add(texts);
                            t = t.Substring(indexOfStart + subStart.Length);
                        }
                        else if (indexOfStart == -1)
                        {
                            BlockText texts = new BlockText();
                            texts.text = t;
                            texts.sizeModife = 1f;
                            texts.positionModife = StringAlignment.Center;
                            blockTexts.Add(texts);
                            break;
                        }
                        int indexOfEnd = t.IndexOf(subEnd);
                        if (indexOfEnd > 0)
                        {
                            BlockText texts = new BlockText();
                            texts.text = t.Substring(0, indexOfEnd);
                            texts.sizeModife = 0.95f;
                            texts.positionModife = StringAlignment.Far;
                            blockTexts.Add(texts);
                            t = t.Substring(indexOfEnd + subEnd.Length);
                        }
                        else if (indexOfEnd == -1)
                        {
                            BlockText texts = new BlockText();
                            texts.text = t;
                            texts.sizeModife = 0.95f;
                            texts.positionModife = StringAlignment.Far;
                            blockTexts.Add(texts);
                            break;
                        }
                    }
                    _texts = blockTexts.ToArray();

                    PointF currentPrintingStartPoint = printableArea.Location;

                    for (int i = 0; i < _texts.Length; i++)
                    {
                        BlockText text = _texts[i];
                        Font drawFont = new System.Drawing.Font(Font.Name, Font.Size * text.sizeModife, Font.Style);
                        SizeF printedSize = g.MeasureString(text.text, drawFont, area.Size, format);

                        float top = currentPrintingStartPoint.Y;
                        if (text.positionModife == StringAlignment.Far)
                        {
                            top += Convert.ToInt32(Font.Size * 0.55f);
                        }
                        g.DrawString(text.text, drawFont, _foregroundBrush, new RectangleF(currentPrintingStartPoint.X, top,
                        area.Width, area.Height), format);
                        currentPrintingStartPoint.X += Convert.ToInt32(printedSize.Width);
                    }
                }

                if (UseBorder)
                {
                    g.DrawRectangle(Pens.Black, area.X, area.Y, area.Width, area.Height);
                }
                PrintingFinished = true;
                return printedArea;
            }
            PrintingFinished = false;
            return new SizeF();
        }
    }
}
