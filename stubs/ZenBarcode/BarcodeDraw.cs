// Stands in for Zen.Barcode (BarcodeDrawFactory.Code128WithChecksum and CodeQr and their Draw), which
// is not served: only the members the code calls. The symbols are encoded and drawn by ZXing.Net.
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace Zen.Barcode
{
    public abstract class BarcodeDraw
    {
        private readonly BarcodeFormat _format;

        protected BarcodeDraw(BarcodeFormat format)
        {
            _format = format;
        }

        /// <summary>Draws the symbol for text; maxBarHeight is the height of the image in pixels.</summary>
        public virtual Image Draw(string text, int maxBarHeight)
        {
            var writer = new BarcodeWriter
            {
                Format = _format,
                Options = new EncodingOptions { Height = maxBarHeight, Width = Width(maxBarHeight), PureBarcode = true, Margin = 1 }
            };
            return writer.Write(text);
        }

        protected abstract int Width(int maxBarHeight);
    }

    /// <summary>Code 128; ZXing always appends the modulo-103 check symbol.</summary>
    public class Code128BarcodeDraw : BarcodeDraw
    {
        public Code128BarcodeDraw() : base(BarcodeFormat.CODE_128) { }

        // 0 lets ZXing use its minimum width (one pixel per module).
        protected override int Width(int maxBarHeight) { return 0; }
    }

    public class CodeQrBarcodeDraw : BarcodeDraw
    {
        public CodeQrBarcodeDraw() : base(BarcodeFormat.QR_CODE) { }

        protected override int Width(int maxBarHeight) { return maxBarHeight; }
    }

    public static class BarcodeDrawFactory
    {
        public static Code128BarcodeDraw Code128WithChecksum
        {
            get { return new Code128BarcodeDraw(); }
        }

        public static CodeQrBarcodeDraw CodeQr
        {
            get { return new CodeQrBarcodeDraw(); }
        }
    }
}
