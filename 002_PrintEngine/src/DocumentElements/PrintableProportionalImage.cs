/*
 * Draws an image scaled to fit the offered area with its aspect ratio kept, centred along the axis
 * that has room to spare. It always reports PrintingFinished as true, so it never carries over to
 * another page, and both Print overloads produce the same drawing.
 */
using System.Drawing;

namespace PrintEngine.DocumentElements
{
    public class PrintableProportionalImage : PrintableObject
    {
        private Image _img;
        /// <summary>
        /// The file is loaded at construction and the Image is kept for every later Print call.
        /// </summary>
        public PrintableProportionalImage(string ImagePath)
            : this(Image.FromFile(ImagePath))
        {

        }

        public PrintableProportionalImage(Image img)
        {
            _direction = PrintDirection.Horizontal;
            _img = img;
        }

        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished)
        {
            PrintingFinished = true;

            float TwidthDif =printableArea.Size.Width / _img.Width;
            float TheightDif =printableArea.Size.Height / _img.Height;

            float ratio;
            // The smaller scale wins so both sides fit: for a 400 by 100 area and an 800 by 400
            // image the width ratio is 0.5 and the height ratio 0.25, so the image is drawn at 200
            // by 100.
            if (TwidthDif < TheightDif)
            {
                ratio = TwidthDif;
            }
            else
            {
                ratio = TheightDif;
            }

            RectangleF remaingarea=printableArea;
            remaingarea.Width=_img.Width*ratio;
            remaingarea.Height=_img.Height*ratio;

            if (remaingarea.Width != printableArea.Width)
            {
                // Centres along the side with room to spare: in that example X moves right by (400
                // - 200) / 2 = 100.
                remaingarea.X = (remaingarea.X + (printableArea.Width - remaingarea.Width) / 2);       
            }

            if (remaingarea.Height != printableArea.Height)
            {
                remaingarea.Y = remaingarea.Y + (printableArea.Height - remaingarea.Height) / 2;
            }

            g.DrawImage(_img, remaingarea);
            // Returns the scaled image size rather than the area, so the document advances only by
            // the height actually drawn.
            return new SizeF(remaingarea.Width, remaingarea.Height);   
        }

        /// <summary>
        /// IsPrint is not used; the steps match the three-argument overload.
        /// </summary>
        public override SizeF Print(Graphics g, RectangleF printableArea, out bool PrintingFinished, bool IsPrint)
        {
            PrintingFinished = true;

            float TwidthDif = printableArea.Size.Width / _img.Width;
            float TheightDif = printableArea.Size.Height / _img.Height;

            float ratio;
            if (TwidthDif < TheightDif)
            {
                ratio = TwidthDif;
            }
            else
            {
                ratio = TheightDif;
            }

            RectangleF remaingarea = printableArea;
            remaingarea.Width = _img.Width * ratio;
            remaingarea.Height = _img.Height * ratio;

            if (remaingarea.Width != printableArea.Width)
            {
                remaingarea.X = (remaingarea.X + (printableArea.Width - remaingarea.Width) / 2);
            }

            if (remaingarea.Height != printableArea.Height)
            {
                remaingarea.Y = remaingarea.Y + (printableArea.Height - remaingarea.Height) / 2;
            }

            g.DrawImage(_img, remaingarea);
            return new SizeF(remaingarea.Width, remaingarea.Height);   
        }
    }
}
