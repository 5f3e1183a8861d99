/*
 * Converts between millimetres and device or page units, turns integers into Roman numerals, and
 * provides small image, alignment and input-validation helpers for printing. All unit conversions
 * read two shared static scale factors. The static constructor first fills them from the screen's
 * DPI, and each CorectScale call overwrites them from a paper size. Because of this, every
 * conversion uses whichever of these ran last, so a caller must call CorectScale before converting
 * print coordinates. The Roman numeral, grayscale, resize, alignment, checksum and e-mail helpers
 * are independent of that state.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Text;

namespace MarkPrinter
{
    internal class BraroRaTools
    {
        const double MM_PER_INCH = 25.4;
        /// <summary>
        /// Device units per millimetre along X (and Y below), shared by every
        /// ConvertTo/ConvertPixel method; NaN until the static constructor runs.
        /// </summary>
        static double wspułczynnik_X_DPItoMM = double.NaN;
        static double wspułczynnik_Y_DPItoMM = double.NaN;

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        /// <summary>
        /// Seeds the factors from the screen: at 96 DPI each becomes 96 / 25.4 ≈ 3.78 pixels per
        /// millimetre.
        /// </summary>
        static BraroRaTools()
        {
            IntPtr hDC = GetDC(IntPtr.Zero);                        // Uzyskanie Device Contexa
            using (Graphics gr = Graphics.FromHdc(hDC))
            {
                wspułczynnik_X_DPItoMM = gr.DpiX / MM_PER_INCH;
                wspułczynnik_Y_DPItoMM = gr.DpiY / MM_PER_INCH;
            }
            // Released only after the Graphics built on the handle has been disposed by the using
            // block.
            ReleaseDC(IntPtr.Zero, hDC);
        }

        #region Corect Scale
        static internal void CorectScale(Graphics gg, PaperSize page)
        {
            CorectScale(gg, page, false);
        }

        /// <summary>
        /// Replaces the shared factors with page units per millimetre, derived from the paper's
        /// reported size and its physical size.
        /// </summary>
        static internal void CorectScale(Graphics gg, PaperSize page, bool landscape)
        {
            float xWidth = 0;
            float yWidth = 0;
            // A4 uses its exact millimetre size; any other paper kind takes it from the page size,
            // which is given in hundredths of an inch.
            if (page.Kind == PaperKind.A4)
            {
                xWidth = 210;
                yWidth = 297;
            }
            else
            {
                // Width and Height are in hundredths of an inch, so 850 becomes 850 × 25.4 / 100 =
                // 215.9 mm and the factor becomes 850 / 215.9 ≈ 3.937.
                xWidth = (float)(page.Width * MM_PER_INCH / 100);
                yWidth = (float)(page.Height * MM_PER_INCH / 100);
            }
            if (landscape)
            {
                // In landscape the page's Height runs along X, so the X factor is built from
                // Height and the Y factor from Width.
                wspułczynnik_X_DPItoMM = page.Height / yWidth;
                wspułczynnik_Y_DPItoMM = page.Width / xWidth;
            }
            else
            {
                wspułczynnik_X_DPItoMM = page.Width / xWidth;
                wspułczynnik_Y_DPItoMM = page.Height / yWidth;
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, with halves going to the even value: 10
        /// mm × 3.937 = 39.37 gives 39.
        /// </summary>
        static internal int ConvertToPixelX(int valueIn_mm)
        {
            return Convert.ToInt32(valueIn_mm * wspułczynnik_X_DPItoMM);
        }

        static internal int ConvertToPixelY(int valueIn_mm)
        {
            return Convert.ToInt32(valueIn_mm * wspułczynnik_Y_DPItoMM);
        }

        static internal int ConvertToPixelX(double valueIn_mm)
        {
            return Convert.ToInt32(valueIn_mm * wspułczynnik_X_DPItoMM);
        }

        static internal int ConvertToPixelY(double valueIn_mm)
        {
            return Convert.ToInt32(valueIn_mm * wspułczynnik_Y_DPItoMM);
        }

        static internal int ConvertToPixelX(decimal valueIn_mm)
        {
            return Convert.ToInt32(Convert.ToDouble(valueIn_mm) * wspułczynnik_X_DPItoMM);
        }

        static internal int ConvertToPixelY(decimal valueIn_mm)
        {
            return Convert.ToInt32(Convert.ToDouble(valueIn_mm) * wspułczynnik_Y_DPItoMM);
        }

        /// <summary>
        /// The float variants keep the fractional device position instead of rounding to whole
        /// units.
        /// </summary>
        static internal float ConvertToPixelXf(int valueIn_mm)
        {
            return Convert.ToSingle(valueIn_mm * wspułczynnik_X_DPItoMM);
        }

        static internal float ConvertToPixelYf(int valueIn_mm)
        {
            return Convert.ToSingle(valueIn_mm * wspułczynnik_Y_DPItoMM);
        }

        static internal float ConvertToPixelXf(double valueIn_mm)
        {
            return Convert.ToSingle(valueIn_mm * wspułczynnik_X_DPItoMM);
        }

        static internal float ConvertToPixelYf(double valueIn_mm)
        {
            return Convert.ToSingle(valueIn_mm * wspułczynnik_Y_DPItoMM);
        }

        static internal float ConvertToPixelXf(decimal valueIn_mm)
        {
            return Convert.ToSingle(Convert.ToDouble(valueIn_mm) * wspułczynnik_X_DPItoMM);
        }

        static internal float ConvertToPixelYf(decimal valueIn_mm)
        {
            return Convert.ToSingle(Convert.ToDouble(valueIn_mm) * wspułczynnik_Y_DPItoMM);
        }

        /// <summary>
        /// Inverse of ConvertToPixelX, rounded to whole millimetres: 39 / 3.937 ≈ 9.9 gives 10.
        /// </summary>
        static internal int ConvertPixelXToMM(int valueInPixel)
        {
            return Convert.ToInt32(valueInPixel / wspułczynnik_X_DPItoMM);
        }

        static internal int ConvertPixelYToMM(int valueInPixel)
        {
            return Convert.ToInt32(valueInPixel / wspułczynnik_Y_DPItoMM);
        }

        static internal int ConvertPixelXToMM(double valueInPixel)
        {
            return Convert.ToInt32(valueInPixel / wspułczynnik_X_DPItoMM);
        }

        static internal int ConvertPixelYToMM(double valueInPixel)
        {
            return Convert.ToInt32(valueInPixel / wspułczynnik_Y_DPItoMM);
        }

        #endregion Corect Scale

        /// <summary>
        /// Builds the numeral one decimal digit at a time, from thousands down to units. Values
        /// above 3000 give an empty string, and zero or negative values produce no digits, so they
        /// also give an empty string.
        /// </summary>
        internal static string ToRomaValueString(int value)
        {
            if (value > 3000)
                return string.Empty;

            //I  =	1   +
            //II =	2   +
            //III =	3   +
            //IV =	4   +
            //V =	5   +
            //VI =	6   +
            //VII = 7   +
            //VIII= 8   +
            //IX =	9   +
            //X =	10  +
            //XX =	20  +
            //XXX = 30  +
            //XL =	40  +
            //L =	50  +
            //LX =	60  +
            //LXX =	70  +
            //LXXX= 80  +
            //XC =	90  +
            //C =	100 +
            //CC =	200 +
            //CCC =	300 +
            //CD =	400     +
            //D =	500     +
            //DC =	600     +
            //DCC =	700     +
            //DCCC=	800     +
            //CM =	900     +
            //M =	1 000   +
            //MM =	2 000   +
            //MMM =	3 000   +

            // wartośc, tysiące,setki, dziesiątki, jedności
            string[,] tablica = new string[9, 4];
            // Row = digit − 1; columns are thousands, hundreds, tens and units. Only rows 0–2
            // exist for thousands, which is enough because values above 3000 were rejected.
            tablica[0, 0] = "M";
            tablica[0, 1] = "C";
            tablica[0, 2] = "X";
            tablica[0, 3] = "I";

            tablica[1, 0] = "MM";
            tablica[1, 1] = "CC";
            tablica[1, 2] = "XX";
            tablica[1, 3] = "II";

            tablica[2, 0] = "MMM";
            tablica[2, 1] = "CCC";
            tablica[2, 2] = "XXX";
            tablica[2, 3] = "III";

            tablica[3, 1] = "CD";
            tablica[3, 2] = "XL";
            tablica[3, 3] = "IV";

            tablica[4, 1] = "D";
            tablica[4, 2] = "L";
            tablica[4, 3] = "V";

            tablica[5, 1] = "DC";
            tablica[5, 2] = "LX";
            tablica[5, 3] = "VI";

            tablica[6, 1] = "DCC";
            tablica[6, 2] = "LXX";
            tablica[6, 3] = "VII";

            tablica[7, 1] = "DCCC";
            tablica[7, 2] = "LXXX";
            tablica[7, 3] = "VIII";

            tablica[8, 1] = "CM";
            tablica[8, 2] = "XC";
            tablica[8, 3] = "IX";

            StringBuilder wynik = new StringBuilder(15);
            for (int i = 0; i < 4; i++)
            {
                // For 1994: 1000 gives digit 1 ("M", 994 left), 100 gives 9 ("CM", 94 left), 10
                // gives 9 ("XC", 4 left) and 1 gives 4 ("IV"). The result is MCMXCIV.
                int fraction = (int)Math.Pow(10, 3 - i);
                int wartosc = value / fraction;
                value -= wartosc * fraction;

                if (wartosc > 0)
                    wynik.Append(tablica[wartosc - 1, i]);
            }

            return wynik.ToString();
        }

        /// <summary>
        /// Redraws the image through a colour matrix that sets R, G and B each to 0.3·R + 0.59·G +
        /// 0.11·B and keeps alpha unchanged.
        /// </summary>
        public static Bitmap MakeColorImageToGrayscale(Bitmap original)
        {
            try
            {
                //create a blank bitmap the same size as original
                Bitmap newBitmap = new Bitmap(original.Width, original.Height);

                //get a graphics object from the new image
                Graphics g = Graphics.FromImage(newBitmap);

                //create the grayscale ColorMatrix
                ColorMatrix colorMatrix = new ColorMatrix(
                   new float[][]
                      {
                         new float[] {.3f, .3f, .3f, 0, 0},
                         new float[] {.59f, .59f, .59f, 0, 0},
                         new float[] {.11f, .11f, .11f, 0, 0},
                         new float[] {0, 0, 0, 1, 0},
                         new float[] {0, 0, 0, 0, 1}
                      });

                //create some image attributes
                ImageAttributes attributes = new ImageAttributes();

                //set the color matrix attribute
                attributes.SetColorMatrix(colorMatrix);

                //draw the original image on the new image
                //using the grayscale color matrix
                g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

                //dispose the Graphics object
                g.Dispose();
                return newBitmap;
            }
            catch(Exception ex)
            {
                Logger.WriteError("MakeColorImageToGrayscale: " + ex.Message);
            }
            // Reached only after an exception has been logged; the unchanged input is returned
            // instead of a gray copy.
            return original;
        }

        public static Image MakeColorImageToGrayscale(Image original)
        {
            // Copies the Image into a Bitmap so that the Bitmap overload can be used; the result
            // is either a new gray bitmap or that copy.
            Bitmap bmp = new Bitmap(original);
            bmp = MakeColorImageToGrayscale(bmp);
            return bmp;            
        }

        /// <summary>
        /// Scales the image to fit inside the given size while keeping its aspect ratio; the result
        /// can be smaller than the requested size in one dimension.
        /// </summary>
        public static Image ResizeProportionalImage(Image imgToResize, Size size)
        {
            // With no image, a white canvas of exactly the requested size is returned.
            if (imgToResize == null)
            {
                imgToResize = new Bitmap(size.Width, size.Height);
                Graphics gr = Graphics.FromImage(imgToResize);
                gr.Clear(Color.White);
                gr.Flush();
                gr.Dispose();
                return imgToResize;
            }
            Int32 sourceWidth = imgToResize.Width;
            Int32 sourceHeight = imgToResize.Height;
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            // The smaller ratio limits the scale, so both sides fit: 400×300 into 200×200 gives
            // ratios 0.5 and 0.667, and 0.5 is used.
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            // otrzymujemy skalowane wymiary obrazka 
            int xw = (int)(sourceWidth * nPercent);
            // Each side is rounded down to a multiple of 4: in the example above, 200×150 becomes
            // 200×148.
            xw -= xw % 4;
            int yh = (int)(sourceHeight * nPercent);
            yh -= yh % 4;

            Bitmap bmp = new Bitmap(xw, yh);

            Graphics gr_dest = Graphics.FromImage(bmp);
            gr_dest.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gr_dest.DrawImage(imgToResize, 0, 0, xw, yh);
            gr_dest.Flush();
            gr_dest.Dispose();

            return bmp;
        }

        /// <summary>
        /// Only the horizontal part of a grid alignment is kept: the left and right columns map to
        /// Near and Far, and anything else maps to Center.
        /// </summary>
        public static StringAlignment ConvertAlignment(DataGridViewContentAlignment wyrownanie)
        {
            switch (wyrownanie)
            {
                case DataGridViewContentAlignment.TopLeft:
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.BottomLeft:
                    return StringAlignment.Near;
                case DataGridViewContentAlignment.TopRight:
                case DataGridViewContentAlignment.MiddleRight:
                case DataGridViewContentAlignment.BottomRight:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Center;
            }
        }

        /// <summary>
        /// Accepts ten digits, ignoring surrounding spaces and any dashes, whose weighted sum
        /// modulo 11 matches the last digit.
        /// </summary>
        public static bool ValidateNIP(string nip)
        {
            try
            {
                nip = nip.Trim().Replace("-", null);
                if (nip.Length != 10)
                    return false;
                long nipN;
                // A leading sign still passes TryParse, but int.Parse then fails on that character
                // and the catch returns false.
                if (!long.TryParse(nip, out nipN))
                    return false; //nip zawiera nieprawidłowe znaki

                int sum = int.Parse(nip[0].ToString()) * 6 +
                          int.Parse(nip[1].ToString()) * 5 +
                          int.Parse(nip[2].ToString()) * 7 +
                          int.Parse(nip[3].ToString()) * 2 +
                          int.Parse(nip[4].ToString()) * 3 +
                          int.Parse(nip[5].ToString()) * 4 +
                          int.Parse(nip[6].ToString()) * 5 +
                          int.Parse(nip[7].ToString()) * 6 +
                          int.Parse(nip[8].ToString()) * 7; ;

                // For 1234563218 the weighted sum is 118, and 118 % 11 = 8, which equals the last
                // digit, so the number is valid. A remainder of 10 can only match a final 0.
                nipN = sum % 11;
                if (nipN == 10)
                    nipN = 0;

                return nipN == int.Parse(nip[9].ToString());
            }
            catch (Exception)
            {
            }
            // Also reached when nip is null, because Trim then throws.
            return false;
        }

        /// <summary>
        /// The local part is either dot-separated runs without special characters or a quoted
        /// string. The domain is either a bracketed four-number address or labels ending in a name
        /// of two or more letters. The regex is compiled again on each call.
        /// </summary>
        public static bool ValidateEMail(string email)
        {
            string strRegex = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";
            Regex re = new Regex(strRegex);
            return re.IsMatch(email);
        }
    }
}
