/*
 * Checks three helpers: reading unit texts and converting them by prefix, turning a bitmap into a
 * one-bit BMP byte array, and loading language files by code.
 */
using System.Drawing;
using System.Text;
using MarkPrinter;
using PATConfigurator;
using Xunit;

public class HelperTests
{
    [Fact]
    public void UnitTextParsesAndConvertsByPrefix()
    {
        decimal value;
        EnumUnit unit;
        EnumPrefix prefix;
        Assert.True(BraroraUnit.TryParse("4.7 kΩ", out value, out unit, out prefix));
        Assert.Equal(new object[] { 4.7m, EnumUnit.Ω, EnumPrefix.k }, new object[] { value, unit, prefix });
        // 5 µA equals 5000 nA, so moving the value to the n prefix multiplies the number by 1000.
        Assert.Equal("5000 nA", BraroraUnit.ConvertString("5\u03bcA", EnumPrefix.n, null, "?"));
        decimal inBase;
        // The d prefix is a tenth, so 25 dV is 2.5 in the base unit.
        Assert.True(BraroraUnit.ParseToDefaultUnit("25dV", out inBase));
        Assert.Equal(2.5m, inBase);
        // A bare number has no unit, so parsing fails.
        Assert.False(BraroraUnit.TryParse("12", out value, out unit, out prefix));
    }

    [Fact]
    public void BitmapBecomesOneBitBmp()
    {
        using (Bitmap bmp = new Bitmap(40, 10))
        {
            bmp.SetPixel(0, 9, Color.White);
            byte[] bytes = PrinterImageConverter.ImageConverter.GetByteArray(bmp);
            Assert.Equal("BM", Encoding.ASCII.GetString(bytes, 0, 2));
            // A 62-byte header (14 file, 40 info, 8 palette) plus ten rows of 40 one-bit pixels,
            // each 5 bytes padded to 8: 62 + 80 = 142. Byte 28 holds the bits per pixel.
            Assert.Equal(142, bytes.Length);
            Assert.Equal(1, (int)bytes[28]);
            // BMP rows run bottom-up, so byte 62 starts row y = 9, whose first pixel was set
            // white.
            Assert.Equal(0x80, bytes[62]);
        }
    }

    [Fact]
    public void LanguageFileGivesLabelTextsAndUnknownCodesFallBackToEnglish()
    {
        Assert.Equal("Time [s]:", Zasoby.LoadLang("EN").SelectSingleNode("/Settings/controlHVConfigurate/labelHV_time/@Text").Value);
        Assert.NotNull(Zasoby.LoadLang("XX").SelectSingleNode("/Settings/controlPowerTestConfigurate"));
    }
}
