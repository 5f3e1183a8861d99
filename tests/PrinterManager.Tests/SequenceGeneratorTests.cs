/*
 * Checks the printer byte sequences of SequenceGenerator: framing bytes, drawing commands in dots,
 * text sent in the language's code page, and the embedded logo used when no image is given.
 */
using System.IO;
using System.Linq;
using System.Text;
using CyvoTix.PrinterManager;
using Xunit;

namespace PrinterManager.Tests
{
  public class SequenceGeneratorTests
  {
    static string Ascii(byte[] bytes)
    {
      // Decodes each byte as one code page 1252 character and shows the escape character as '^',
      // so a sequence can be compared against a short readable string.
      return Encoding.GetEncoding(1252).GetString(bytes).Replace('\x1b', '^');
    }

    [Fact]
    public void LabelIsFramedByStartQuantityAndStop()
    {
      SequenceGenerator generator = new SequenceGenerator("pl");

      Assert.Equal(new byte[] { 0x02, 0x1B, 0x41 }, generator.StartSequence());
      Assert.Equal("^Q120", Ascii(generator.QuantitySequence(120)));
      Assert.Equal(new byte[] { 0x1B, 0x5A, 0x03 }, generator.StopSequence());
    }

    [Fact]
    public void DrawingCommandsConvertMillimetresToDotsAndPadWidths()
    {
      SequenceGenerator generator = new SequenceGenerator("en");

      // At 8 dots per millimetre, 1 mm gives V8, 2 mm gives H16 and 40 mm gives 320; the 0.4 mm
      // width is 3.2 dots, sent as the two-digit 03.
      Assert.Equal("^V8^H16^FW03H320", Ascii(generator.LineSequence(1.0, 2.0, 40.0, 0.4)));
      // The counts 12 and 5 are also padded to two digits, giving 1205.
      Assert.Equal("^V80^H16^FW1205V96H160", Ascii(generator.GridSequence(10.0, 2.0, 12, 5, 12.0, 20.0)));
      Assert.Equal("^V80^H240^2D30,M,04,1,0^BQ1003,30005hello", Ascii(generator.QRCodeSequence(10.0, 30.0, "hello")));
      Assert.Equal("^V80^H40^(80,40", Ascii(generator.SetPrintInvertedArea(10.0, 5.0, 10.0, 5.0)));
    }

    [Theory]
    [InlineData("pl", "^CE852", 852)]
    [InlineData("RU", "^CE855", 855)]
    [InlineData("en", "", 1252)]
    public void TextIsSentInTheCodePageOfTheLanguage(string language, string codePageCommand, int codePage)
    {
      SequenceGenerator generator = new SequenceGenerator(language);
      string text = codePage == 855 ? "Привет" : codePage == 852 ? "Zażółć" : "Café";
      // The expected head is written in the readable form, and each '^' is turned back into the
      // escape byte.
      byte[] head = Encoding.GetEncoding(1252).GetBytes(("^V16^H16" + codePageCommand + "^P1^L0202^X21,").Replace('^', '\x1b'));

      byte[] sequence = generator.InsertText(2.0, 2.0, text, 21);

      // Upper-case RU still selects 855, and en sends no code-page command at all.
      Assert.Equal(head.Concat(Encoding.GetEncoding(codePage).GetBytes(text)), sequence);
      Assert.Equal("^%1", Ascii(generator.InsertVerticalText(2.0, 2.0, text, 21)).Substring(0, 3));
      // 4 characters of font X21 are 4 * 18 * 2 dots wide, so they start 72 dots left of the centre
      Assert.StartsWith("^V16^H128", Ascii(generator.InsertCenterText(2.0, "abcd", 21, 25.0)));
    }

    [Fact]
    public void MissingOrEmptyImageFallsBackToTheEmbeddedLogo()
    {
      SequenceGenerator generator = new SequenceGenerator("pl");

      byte[] fromNull = generator.BmpImageSequence(24.0, null, 25.0);
      // A null stream and an empty one must give identical bytes; 24 mm is 192 dots, the same V as
      // in the explicit call.
      byte[] fromEmpty = generator.BmpImageSequence(192, 100, new MemoryStream());

      string head = "^V192^H100^GM02302,";
      Assert.Equal(head + "BM", Ascii(fromNull).Substring(0, head.Length + 2));
      // The count in the header equals the number of bytes that follow it, and those bytes start
      // with the BMP signature BM.
      Assert.Equal(head.Length + 2302, fromNull.Length);
      Assert.Equal(fromNull, fromEmpty);
    }
  }
}
