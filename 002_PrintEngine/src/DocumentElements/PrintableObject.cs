/*
 * Base type for everything a VirtualizedDocument lays out: each subclass draws itself into a given
 * rectangle, returns the size it used, and reports through PrintingFinished whether all of it fit.
 * Both abstract Print overloads must be implemented; VirtualizedDocument calls the one taking an
 * extra flag, while MeasureObject uses the shorter one.
 */
using System;
using System.Drawing;

namespace PrintEngine.DocumentElements
{
    public abstract class PrintableObject
    {
        protected PrintDirection _direction;
        public abstract SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished);
        public abstract SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool Isprint);

        public Color HeaderBackgroundColor
        {
            get;
            set;
        }

        public Color HeaderForegroundColor
        {
            get;
            set;
        }

        public Color FailColor
        {
            get;
            set;
        }
        public Color PassColor
        {
            get;
            set;
        }
        public bool BreakAfterPrint
        {
            get;
            set;
        }



        public float MaxWidth
        {
            get;
            set;
        }

        public float MaxHeight
        {
            get;
            set;
        }

        public PrintableObject()
        {
            // NaN means no limit; PrintableTextCell checks each limit with float.IsNaN before
            // applying it.
            MaxWidth = float.NaN;
            MaxHeight = float.NaN;
        }

    
        

        public Font Font
        {
            get;
            set;
        }

        public PrintDirection Direction
        {
            get
            {
                return _direction;
            }
        }

        public bool UseBorder
        {
            get;
            set;
        }

        /// <summary>
        /// Sizes the object by drawing it onto a throwaway 1x1 bitmap with a 1000 by 1000 area, so
        /// nothing reaches the page; any exception yields an empty size.
        /// </summary>
        public SizeF MeasureObject()
        {
            try
            {
                Bitmap bmp = new Bitmap(1, 1);
                Graphics newGraphics = Graphics.FromImage(bmp);
                bool finish = false;
                SizeF size = this.Print(newGraphics, new RectangleF(0, 0, 1000, 1000), out finish);
                newGraphics.Dispose();
                bmp.Dispose();
                return size;
            }
            catch (Exception)
            {
                return new SizeF();
            }
        }
    }

    public enum PrintDirection
    {
        Vertical,
        Horizontal
    }
}
