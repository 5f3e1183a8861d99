/*
 * Turns a System.Drawing.Bitmap into the bytes of a monochrome, 1-bit-per-pixel BMP file held in
 * memory. The public GetByteArray overloads pick a threshold and a bounding box. GetBytes then
 * resizes the image, writes a BitmapFileHeader and a BitmapInfoHeader with a two-entry black and
 * white palette, and packs each pixel into one bit by its luminance. The two header structs share
 * CalcPaletteSize, so the pixel data offset agrees with the palette written. Pixel bits are
 * gathered 32 at a time in a BitArray and reordered by SwapByte before being written.
 */
using System;

using System.IO;

using System.Collections;

using System.Runtime.InteropServices;

namespace PrinterImageConverter
{
    public class ImageConverter
    {
        /// <summary>
        /// Mirrors the 40-byte BMP info header. Store writes its fields in declaration order, and
        /// biSize is taken from the marshalled size of this struct.
        /// </summary>
        internal struct BitmapInfoHeader
        {
            public uint biSize;
            public Int32 biWidth;
            public Int32 biHeight;
            public UInt16 biPlanes;
            public UInt16 biBitCount;
            public UInt32 biCompression;
            public UInt32 biSizeImage;
            public Int32 biXPelsPerMeter;
            public Int32 biYPelsPerMeter;
            public UInt32 biClrUsed;
            public UInt32 biClrImportant;

            /// <summary>
            /// Takes its arguments in the order bits per pixel, height, width. Compression 0 means
            /// uncompressed rows, for which a biSizeImage of 0 is allowed.
            /// </summary>
            public BitmapInfoHeader(ushort bpp, int height, int width)
            {
                this.biBitCount = bpp;
                this.biWidth = width;
                this.biHeight = height;

                this.biSize = (UInt32)Marshal.SizeOf(typeof(BitmapInfoHeader));
                this.biPlanes = 1;
                this.biCompression = 0;
                this.biSizeImage = 0;
                this.biXPelsPerMeter = 0;
                this.biYPelsPerMeter = 0;
                this.biClrUsed = 0;
                this.biClrImportant = 0;
            }

            public void Store(BinaryWriter binaryWriter)
            {
                Store(binaryWriter, null);
            }

            public void Store(BinaryWriter binaryWriter, uint[] colorPalette)
            {
                binaryWriter.Write(biSize);
                binaryWriter.Write(biWidth);
                binaryWriter.Write(biHeight);
                binaryWriter.Write(biPlanes);
                binaryWriter.Write(biBitCount);
                binaryWriter.Write(biCompression);
                binaryWriter.Write(biSizeImage);
                binaryWriter.Write(biXPelsPerMeter);
                binaryWriter.Write(biYPelsPerMeter);
                binaryWriter.Write(biClrUsed);
                binaryWriter.Write(biClrImportant);

                // Depths of 8 or fewer bits per pixel need a palette of at least 2^bpp entries,
                // e.g. 2 for 1 bpp; every entry supplied is written, even beyond that count.
                if (biBitCount <= 8)
                {
                    if (colorPalette == null)
                        throw new ArgumentNullException("bpp is 8 or less, color palette is required");

                    uint neededColorpaletteEntries = BitmapFileHeader.CalcPaletteSize(biBitCount) / 4;

                    if (colorPalette.Length < neededColorpaletteEntries)
                        throw new ArgumentException(string.Format("bpp is 8 or less, color palette must contain {0} colors", neededColorpaletteEntries));

                    foreach (uint entry in colorPalette)
                    {
                        binaryWriter.Write(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the 14-byte BMP file header that precedes the info header.
        /// </summary>
        internal struct BitmapFileHeader
        {
            public UInt16 bfType;
            public UInt32 bfSize;
            public Int16 bfReserved1;
            public Int16 bfReserved2;
            public UInt32 bfOffBits;

            public BitmapFileHeader(BitmapInfoHeader info, out uint sizeOfImageData)
            {
                // Written little-endian, 0x4d42 gives the bytes 'B' 'M' that open a BMP file.
                this.bfType = 0x4d42;
                this.bfReserved1 = 0;
                this.bfReserved2 = 0;

                uint paletteSize = CalcPaletteSize(info.biBitCount);
                // Pixel data starts after the 14-byte file header, the 40-byte info header and the
                // palette: 54 + 8 = 62 for 1 bpp.
                this.bfOffBits = (uint)54 + paletteSize;

                // Each row is padded to whole 32-bit words, so a 305x100 image at 1 bpp has
                // 40-byte rows, 4000 bytes of pixel data and a bfSize of 4062.
                sizeOfImageData = (UInt32)(CalcRowSize((info.biWidth * info.biBitCount)) * info.biHeight);
                this.bfSize = sizeOfImageData + this.bfOffBits;
            }

            private static int CalcRowSize(int bits)
            {
                // Rounds the bit count up to a multiple of 32 and returns bytes: 305 bits give
                // (305+31)/32 = 10 words, or 40 bytes.
                return ((bits + 31) / 32) * 4;
            }

            public static uint CalcPaletteSize(int bpp)
            {
                // Each palette entry takes 4 bytes and there are 2^bpp of them: 8 bytes for 1 bpp
                // and 1024 for 8 bpp. Deeper images carry no palette.
                if (bpp <= 8)
                    return (uint)(4 * Math.Pow(2, bpp));
                else
                    return 0;
            }

            public void Store(BinaryWriter binaryWriter)
            {
                binaryWriter.Write(bfType);
                binaryWriter.Write(bfSize);
                binaryWriter.Write(bfReserved1);
                binaryWriter.Write(bfReserved2);
                binaryWriter.Write(bfOffBits);
            }
        }

        public static byte[] GetByteArray(System.Drawing.Bitmap bitmapImage, int threshold)
        {
            // Fits the image within a box 305 pixels wide and 120 high, keeping its aspect ratio.
            return GetByteArray(bitmapImage, threshold, 305, 120);
        }

        public static byte[] GetByteArray(System.Drawing.Bitmap bitmapImage)
        {
            // Autoscale expects normalized dimensions(305, 120), skip scaling by passing in the current dimensions.
            return GetBytes(bitmapImage, 100, bitmapImage.Height, bitmapImage.Width, false);
        }

        /// <summary>
        /// Both bounds are capped at 305 before scaling. Height bounds the scaled width and Weight
        /// the scaled height, as GetBytes uses them.
        /// </summary>
        public static byte[] GetByteArray(System.Drawing.Bitmap bitmapImage, int threshold, int Height, int Weight)
        {
            if (Height > 305)
            {
                Height = 305;
            }
            if (Weight > 305)
            {
                Weight = 305;
            }
            return GetBytes(bitmapImage, threshold, Height, Weight, true);
        }

        private static byte[] GetBytes(System.Drawing.Bitmap bitmapImage, int threshold, int Height, int Weight, bool autoScale)
        {
            double scale = 1;
            //Don't let the image be too big.
            if (autoScale)
            {
                int H = Height;
                int W = Weight;
                // Scales first to fit the width bound, then shrinks further if the height would
                // exceed its bound; images smaller than the box are enlarged. E.g. 610x200 gives
                // scale 0.5 and 305x100, while 400x400 first gives 0.7625, which makes it 305
                // high, so the scale becomes 120/400 = 0.3 and the result 120x120.
                scale = (double)H / (double)bitmapImage.Width;
                if ((double)bitmapImage.Height * scale > W)
                {
                    scale = (double)W / (double)bitmapImage.Height;
                }
                Weight = (int)(bitmapImage.Width * scale);
                Height = (int)(bitmapImage.Height * scale);
            }
            // Makes a resized copy; with autoScale false the scale stays 1 and the size is
            // unchanged.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bitmapImage, (int)(bitmapImage.Width * scale), (int)(bitmapImage.Height * scale));

            BitmapInfoHeader info = new BitmapInfoHeader(1, bitmap.Height, bitmap.Width);
            uint sizeOfImageData;
            BitmapFileHeader file = new BitmapFileHeader(info, out sizeOfImageData);
            byte[] bytes;
            using (MemoryStream memoryStream = new MemoryStream((int)file.bfSize))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    file.Store(binaryWriter);
                    // Palette index 0 is black and index 1 is white (0x00FFFFFF is full blue,
                    // green and red), so a set bit shows white.
                    info.Store(binaryWriter, new uint[] { 0x00000000, 0x00FFFFFF });

                    int num0fPixel = 0;
                    // Holds one 4-byte word of up to 32 pixels. Starting all true means unused
                    // bits read as 1, which is white.
                    BitArray BitArray_1 = new BitArray(32, true);

                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        for (int x = 0; x < bitmap.Width; x++)
                        {

                            // BMP rows with a positive height are stored bottom row first, so the
                            // first row written is the image's last.
                            System.Drawing.Color pixel = bitmap.GetPixel(x, bitmap.Height - y - 1);

                            //using the standard luminance coefficients for converting RGB to Greyscale
                            if (((0.2126 * pixel.R) + (0.7152 * pixel.G) + (0.0722 * pixel.B)) > threshold)
                            {
                                // A weighted luminance above threshold, on the 0..255 channel
                                // scale, sets the bit (white); a value equal to or below it clears
                                // the bit (black).
                                BitArray_1.Set(num0fPixel, true);
                            }
                            else
                            {
                                BitArray_1.Set(num0fPixel, false);
                            }
                            num0fPixel++;

                            if (num0fPixel == 32)
                            {
                                byte[] bbb = new byte[4];
                                // CopyTo puts the first pixel into the lowest bit of byte 0, while
                                // a 1-bpp BMP wants it in the highest bit, so each byte is
                                // bit-reversed.
                                BitArray_1.CopyTo(bbb, 0);

                                bbb[0] = SwapByte(bbb[0]);
                                bbb[1] = SwapByte(bbb[1]);
                                bbb[2] = SwapByte(bbb[2]);
                                bbb[3] = SwapByte(bbb[3]);

                                binaryWriter.Write(bbb);
                                num0fPixel = 0;
                                BitArray_1.SetAll(true);
                            }
                        }
                        // Flushes a partial word at the end of each row. Its unused bits are still
                        // 1 from SetAll, so each row is padded with white to the 4-byte boundary
                        // CalcRowSize assumes. E.g. a width of 305 gives 9 full words and one word
                        // with 17 pixels.
                        if (num0fPixel < 32 && num0fPixel != 0)
                        {
                            byte[] bbb = new byte[4];
                            BitArray_1.CopyTo(bbb, 0);

                            bbb[0] = SwapByte(bbb[0]);
                            bbb[1] = SwapByte(bbb[1]);
                            bbb[2] = SwapByte(bbb[2]);
                            bbb[3] = SwapByte(bbb[3]);

                            binaryWriter.Write(bbb);
                            num0fPixel = 0;
                            BitArray_1.SetAll(true);
                        }
                    }
                    binaryWriter.Close();
                }
                // The stream was created with capacity bfSize and the writes total exactly bfSize
                // bytes, so the buffer holds the whole file.
                bytes = memoryStream.GetBuffer();
                memoryStream.Close();
            }
            return bytes;
        }

        /// <summary>
        /// 一个字节的高低位交换
        /// </summary>
        private static byte SwapByte(byte data)
        {
            // Reverses the bit order of a byte, e.g. 0x01 becomes 0x80 and 0x03 becomes 0xC0.
            int tmp = 0;
            tmp = tmp | ((data & 0x01) << 7);
            tmp = tmp | ((data & 0x02) << 5);
            tmp = tmp | ((data & 0x04) << 3);
            tmp = tmp | ((data & 0x08) << 1);

            tmp = tmp | ((data & 0x10) >> 1);
            tmp = tmp | ((data & 0x20) >> 3);
            tmp = tmp | ((data & 0x40) >> 5);
            tmp = tmp | ((data & 0x80) >> 7);

            return Convert.ToByte(tmp);
        }
    }
}
