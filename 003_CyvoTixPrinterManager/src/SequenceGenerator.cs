using System;
using System.IO;
using System.Text;

namespace CyvoTix.PrinterManager
{
  /// <summary>The class generating sequences that will be send to printer.</summary>
  class SequenceGenerator
  {

    /// <summary>
    /// Code page chosen once in the constructor from the language; it encodes only the free text in
    /// InsertText and InsertVerticalText. Commands themselves always go out as code page 1252.
    /// </summary>
    private Encoding _textEncoding;
    /// <summary>
    /// Empty for any language other than "pl" or "ru". The text methods then send no code page
    /// command, so the printer keeps its current one.
    /// </summary>
    private string _textEncodingSequence;

    /// <summary>Creates a new instance.</summary>
    /// <param name="language">The language to use.</param>
    public SequenceGenerator(string language)
    {
      _textEncoding = RetrieveEncoding(language);
      _textEncodingSequence = RetrieveEncodingSequence(language);
    }

    /// <summary>Get the encoding for specified language.</summary>
    /// <param name="language">The language to use.</param>
    /// <returns>The encoding.</returns>
    private Encoding RetrieveEncoding(string language)
    {
      // Matching ignores case, so "PL" and "pl" both select code page 852. A null language throws
      // here, which makes the constructor fail.
      switch (language.ToLower())
      {
        case "pl":
          return Encoding.GetEncoding(852);
        case "ru":
          return Encoding.GetEncoding(855);
      }
      // Any unmatched language, including an empty string, falls back to Windows-1252.
      return Encoding.GetEncoding(1252);
    }

    /// <summary>Get the encoding sequence for specified language.</summary>
    /// <param name="language">The language to use.</param>
    /// <returns>The encoding sequence.</returns>
    private String RetrieveEncodingSequence(string language)
    {
      switch (language.ToLower())
      {
        case "pl":
          return "CE852";
        case "ru":
          return "CE855";
      }
      // Returning empty instead of a command name is what tells the text methods to skip the code
      // page step.
      return String.Empty;
    }

    /// <summary>Prints STX sequence.</summary>
    /// <returns>The sequence.</returns>
    public byte[] StartSequence()
    {
      byte[] sequence = new byte[3];
      // STX then ESC 'A' opens a job. Everything else is sent between this and StopSequence.
      sequence[0] = 0x02;
      sequence[1] = 0x1B;
      sequence[2] = 0x41;

      return sequence;
    }

    /// <summary>Prints END sequence.</summary>
    /// <returns>The sequence.</returns>
    public byte[] StopSequence()
    {
      byte[] sequence = new byte[3];
      // ESC 'Z' then ETX closes the job, mirroring the framing bytes of StartSequence.
      sequence[0] = 0x1B;
      sequence[1] = 0x5A;
      sequence[2] = 0x03;

      return sequence;
    }

    /// <summary>Qantity.</summary>
    /// <remarks>0000 (not limited) to0001~9999</remarks>
    /// <param name="count"> </param>
    /// <returns>sequence</returns>
    public byte[] QuantitySequence(int count)
    {
      // The number is written without padding: 5 gives ESC 'Q' '5', 120 gives ESC 'Q' '1' '2' '0'.
      // A negative count would put a '-' into the command.
      String countString = count.ToString();

      byte[] sequence = new byte[2 + countString.Length];
      sequence[0] = 0x1B;
      sequence[1] = 0x51;

      // Copying countString.Length bytes relies on each decimal digit being one byte in 1252.
      byte[] countByte = Encoding.GetEncoding(1252).GetBytes(countString);
      Array.Copy(countByte, 0, sequence, 2, countString.Length);

      return sequence;
    }

    /// <summary>Sequences the specified data.</summary>
    /// <param name="data">The data.</param>
    /// <returns></returns>
    public byte[] Sequence(string data)
    {
      // All commands are built as 1252 text behind a single ESC. A character outside 1252 becomes
      // a replacement byte rather than throwing.
      byte[] dataBytes = Encoding.GetEncoding(1252).GetBytes(data);

      byte[] sequence = new byte[1 + dataBytes.Length];
      sequence[0] = 0x1B;
      Array.Copy(dataBytes, 0, sequence, 1, dataBytes.Length);

      return sequence;
    }

    /// <summary>Lines the sequence.</summary>
    /// <param name="mmVerticalPosition">The MM vertical position.</param>
    /// <param name="mmHorizontalPosition">The MM horizontal position.</param>
    /// <param name="mmLength">Length of the mm.</param>
    /// <param name="mmWidth">Width of the mm.</param>
    /// <returns></returns>
    public byte[] LineSequence(double mmVerticalPosition, double mmHorizontalPosition, double mmLength, double mmWidth)
    {
      // Each millimetre value is truncated to whole dots separately, so the four values may each
      // lose part of a dot.
      return LineSequence(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), MilimetersToPixels(mmLength), MilimetersToPixels(mmWidth));
    }

    /// <summary>Lines the sequence.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="length">The length.</param>
    /// <param name="width">The width.</param>
    /// <returns></returns>
    public byte[] LineSequence(int verticalPosition, int horizontalPosition, int length, int width)
    {
      MemoryStream stream = new MemoryStream();
      // Every drawing method sets vertical then horizontal position before its own command,
      // because the position applies to the command that follows.
      byte[] sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      // A width of 0 to 9 is padded to two digits: 3 becomes "FW03H...". 10 and above is sent as
      // is.
      if(width.ToString().Length == 1)
      {
        sequence = Sequence("FW0" + width.ToString() + "H" + length);
        stream.Write(sequence, 0, sequence.Length);
      }
      else 
      {
        sequence = Sequence("FW" + width.ToString() + "H" + length);
        stream.Write(sequence, 0, sequence.Length);
      }
      return stream.ToArray();
    }

    /// <summary>Grids the sequence.</summary>
    /// <param name="mmVerticalPosition">The vertical position.</param>
    /// <param name="mmHorizontalPosition">The horizontal position.</param>
    /// <param name="verticalWidth">Width of the vertical.</param>
    /// <param name="horizontalWidth">Width of the horizontal.</param>
    /// <param name="verticalSize">Size of the vertical.</param>
    /// <param name="horizontalSize">Size of the horizontal.</param>
    /// <returns></returns>
    public byte[] GridSequence(double mmVerticalPosition, double mmHorizontalPosition, int verticalWidth, int horizontalWidth, double verticalSize, double horizontalSize)
    {
      // Only positions and sizes are converted; the two line widths are passed through as dots.
      return GridSequence(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), verticalWidth, horizontalWidth, MilimetersToPixels(verticalSize), MilimetersToPixels(horizontalSize));
    }

    /// <summary>Grids the sequence.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="verticalWidth">Width of the vertical.</param>
    /// <param name="horizontalWidth">Width of the horizontal.</param>
    /// <param name="verticalSize">Size of the vertical.</param>
    /// <param name="horizontalSize">Size of the horizontal.</param>
    /// <returns></returns>
    public byte[] GridSequence(int verticalPosition, int horizontalPosition, int verticalWidth, int horizontalWidth, int verticalSize, int horizontalSize)
    {
      MemoryStream stream = new MemoryStream();
      byte[] sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);

      String data = "FW";
      // Both widths are padded to two digits, as in LineSequence: 5 gives "05", 12 stays "12".
      data += verticalWidth.ToString("00");
      data += horizontalWidth.ToString("00");
      data += "V" + verticalSize.ToString();
      data += "H" + horizontalSize.ToString();
      sequence = Sequence(data);

      stream.Write(sequence, 0, sequence.Length);
      return stream.ToArray();
    }

    /// <summary>Creates a QRCode sequence.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="data">The data.</param>
    /// <returns>The sequence.</returns>
    public byte[] QRCodeSequence(double mmVerticalPosition, double mmHorizontalPosition, string data)
    {
      return QRCodeSequence(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), data);
    }

    /// <summary>Creates a QRCode sequence.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="data">The data.</param>
    /// <returns>The sequence.</returns>
    public byte[] QRCodeSequence(int verticalPosition, int horizontalPosition, string data)
    {
      MemoryStream stream = new MemoryStream();
      byte[] sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      // QR Code_2D barcode command.
      sequence = Sequence("2D30,M,04,1,0");
      stream.Write(sequence, 0, sequence.Length);

      // The length is counted in 1252 bytes, the same encoding Sequence uses for the data, so the
      // count matches what is sent.
      int length = Encoding.GetEncoding(1252).GetBytes(data).Length;
      String lengthFor2D = "0000" + length;
      // The count is zero-padded to exactly four digits: 37 bytes gives "0037". Only the last four
      // digits are kept.
      lengthFor2D = lengthFor2D.Substring(lengthFor2D.Length - 4, 4);
      sequence = Sequence("BQ1003,3" + lengthFor2D + data);
      stream.Write(sequence, 0, sequence.Length);
      return stream.ToArray();
    }

    /// <summary>Inserts a text.</summary>
    /// <param name="mmVerticalPosition">The vertical position.</param>
    /// <param name="mmHorizontalPosition">The horizontal position.</param>
    /// <param name="text">The text.</param>
    /// <param name="font">The font.</param>
    /// <returns>The sequence.</returns>
    public byte[] InsertText(double mmVerticalPosition, double mmHorizontalPosition, string text, int font)
    {
      return InsertText(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), text, font);
    }

    /// <summary>Inserts a text.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="text">The text.</param>
    /// <param name="font">The font.</param>
    /// <returns>The sequence.</returns>
    public byte[] InsertText(int verticalPosition, int horizontalPosition, string text, int font)
    {
      MemoryStream stream = new MemoryStream();
      byte[] sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);

      // The code page command must precede the text so the printer reads the following bytes in
      // that page.
      if (!String.IsNullOrEmpty(_textEncodingSequence))
      {
        sequence = Sequence(_textEncodingSequence);
        stream.Write(sequence, 0, sequence.Length);
      }

      sequence = Sequence("P1");
      stream.Write(sequence, 0, sequence.Length);
      // The "P1" pitch and "L0202" size settings are repeated for every text, so one text never
      // inherits another's settings.
      sequence = Sequence("L0202");
      stream.Write(sequence, 0, sequence.Length);
      // The trailing comma ends the font number; the text bytes follow it directly.
      sequence = Sequence("X" + font.ToString() + ",");
      stream.Write(sequence, 0, sequence.Length);

      // The text is written in the language code page, not 1252, so it matches the command sent
      // above. Disposing the writer flushes it and closes the stream. MemoryStream.ToArray still
      // works after closing.
      using (StreamWriter writer = new StreamWriter(stream, _textEncoding))
      {
        writer.Write(text);
      }
      return stream.ToArray();
    }

    public byte[] InsertVerticalText(double mmVerticalPosition, double mmHorizontalPosition, string text, int font)
    {
      return InsertVerticalText(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), text, font);
    }

    public byte[] InsertVerticalText(int verticalPosition, int horizontalPosition, string text, int font)
    {
      MemoryStream stream = new MemoryStream();
      // "%1" is sent before the position, so it applies to this text; otherwise the steps are the
      // same as InsertText.
      byte[] sequence = Sequence("%1");
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);

      if (!String.IsNullOrEmpty(_textEncodingSequence))
      {
        sequence = Sequence(_textEncodingSequence);
        stream.Write(sequence, 0, sequence.Length);
      }

      sequence = Sequence("P1");
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("L0202");
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("X" + font.ToString() + ",");
      stream.Write(sequence, 0, sequence.Length);


      using (StreamWriter writer = new StreamWriter(stream, _textEncoding))
      {
        writer.Write(text);
      }
      return stream.ToArray();
    }

    /// <summary>Inserts a centered text.</summary>
    /// <param name="mmVerticalPosition">The vertical position.</param>
    /// <param name="text">The text.</param>
    /// <param name="font">The font.</param>
    /// <param name="mmTextCenter">The position in mm, from right to left, where center of text should be.</param>
    /// <returns>The sequence.</returns>
    public byte[] InsertCenterText(double mmVerticalPosition, string text, int font, double mmTextCenter)
    {
      return InsertCenterText(MilimetersToPixels(mmVerticalPosition), text, font, MilimetersToPixels(mmTextCenter));
    }

    /// <summary>Inserts a centered text.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="text">The text.</param>
    /// <param name="font">The font.</param>
    /// <param name="textCenter">The position in pixels, from right to left, where center of text should be.</param>
    /// <returns>The sequence.</returns>
    public byte[] InsertCenterText(int verticalPosition, string text, int font, int textCenter)
    {
      // 6x12
      int charSize = text.Length * 6 * 2;
      switch (font)
      {
        case 20:
          charSize = text.Length * 6 * 2;
          break;
        case 21:
          charSize = text.Length * 18 * 2;
          break;
        case 22:
          charSize = text.Length * 25 * 2;
          break;
        case 23:
          charSize = text.Length * 49 * 2;
          break;
      }

      // The start can fall below zero when the text is wider than twice textCenter.
      return InsertText(verticalPosition, textCenter - charSize / 2, text, font);
    }

    /// <summary>Inserts a BMP image.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="imageStream">The image file. If null a predefined one will be inserted.</param>
    /// <returns>The sequence.</returns>
    public byte[] BmpImageSequence(double mmVerticalPosition, double mmHorizontalPosition, MemoryStream imageStream)
    {
      return BmpImageSequence(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), imageStream);
    }

    /// <summary>Inserts a BMP image.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="imageStream">The image file. If null a predefined one will be inserted.</param>
    /// <returns>The sequence.</returns>
    public byte[] BmpImageSequence(int verticalPosition, int horizontalPosition, MemoryStream imageStream)
    {
      MemoryStream stream = new MemoryStream();
      byte[] sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);

      // A null or empty stream both fall back to the embedded logo, so a placeholder image is
      // always printed.
      if (imageStream == null )
      {
        imageStream = LoadDefaultLogo();
      }else if( imageStream.Length == 0)
      {
        imageStream = LoadDefaultLogo();
      }
      // The byte count is zero-padded to five digits: 1234 bytes gives "01234". Only the last five
      // digits are kept.
      String imageLenghtString = "00000";
      imageLenghtString += imageStream.Length.ToString();
      imageLenghtString = imageLenghtString.Substring(imageLenghtString.Length - 5);
      String data = "GM" + imageLenghtString + ",";
      sequence = Sequence(data);
      stream.Write(sequence, 0, sequence.Length);

      byte[] printerBytes = new byte[imageStream.Length];
      // Reading starts at the stream's current position, so a caller's stream must be at position
      // 0 for the whole image to be sent.
      imageStream.Read(printerBytes, 0, (int)imageStream.Length);
      stream.Write(printerBytes, 0, printerBytes.Length);

      return stream.ToArray();
    }

    /// <summary>Inserts a BMP image.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="imageStream">The image file. If null a predefined one will be inserted.</param>
    /// <returns>The sequence.</returns>
    public byte[] BmpImageSequence(double mmVerticalPosition, MemoryStream imageStream, double mmImageCenter)
    {
      return BmpImageSequence(MilimetersToPixels(mmVerticalPosition), imageStream, MilimetersToPixels(mmImageCenter));
    }

    /// <summary>Inserts a BMP image.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="imageStream">The image file. If null a predefined one will be inserted.</param>
    /// <returns>The sequence.</returns>
    public byte[] BmpImageSequence(int verticalPosition, MemoryStream imageStream, int imageCenter)
    {
      if (imageStream == null)
      {
        imageStream = LoadDefaultLogo();
      }
      else if (imageStream.Length == 0)
      {
        imageStream = LoadDefaultLogo();
      }

      // The stream must hold at least a BMP header. Offset 18 of a BMP file is its 32-bit
      // little-endian width in pixels.
      byte[] header = new byte[62];
      imageStream.Read(header, 0, header.Length);
      int imageWidth = BitConverter.ToInt32(header, 18);
      // The header read advanced the stream; rewinding is required, or the image bytes sent would
      // miss their first 62 bytes.
      imageStream.Position = 0;

      // Centring subtracts half the pixel width: a 200 pixel image centred at 400 starts at 300.
      return BmpImageSequence(verticalPosition, imageCenter - imageWidth / 2, imageStream);
    }

    /// <summary>Loads the predefined logo into memory.</summary>
    /// <returns>The logo stream.</returns>
    private MemoryStream LoadDefaultLogo()
    {
      MemoryStream logo = new MemoryStream();
      // The resource name must match the embedded file's namespace and name exactly. If it is not
      // found, the returned stream is null and CopyTo throws.
      using (Stream resource = GetType().Assembly.GetManifestResourceStream("PrinterManager.defaultLogo.bmp"))
      {
        resource.CopyTo(logo);
      }
      // Rewound so callers read the logo from its first byte.
      logo.Position = 0;
      return logo;
    }

    /// <summary>Sequence that inverts the areas to be printed.</summary>
    /// <param name="verticalPosition">The vertical position.</param>
    /// <param name="horizontalPosition">The horizontal position.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <returns>The sequence.</returns>
    public byte[] SetPrintInvertedArea(double mmVerticalPosition, double mmHorizontalPosition, double mmWidth, double mmHeight)
    {
      return SetPrintInvertedArea(MilimetersToPixels(mmVerticalPosition), MilimetersToPixels(mmHorizontalPosition), MilimetersToPixels(mmWidth), MilimetersToPixels(mmHeight));
    }

    /// <summary>Sequence that inverts the areas to be printed.</summary>
    /// <param name="verticalPosition">The vertical position (in pixels).</param>
    /// <param name="horizontalPosition">The horizontal position (in pixels).</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <returns>The sequence.</returns>
    public byte[] SetPrintInvertedArea(int verticalPosition, int horizontalPosition, int width, int height)
    {
      MemoryStream stream = new MemoryStream();
      byte[] sequence = Sequence("V" + verticalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      sequence = Sequence("H" + horizontalPosition.ToString());
      stream.Write(sequence, 0, sequence.Length);
      // Width and height follow the position set above and are sent as plain decimal numbers.
      sequence = Sequence("(" + width.ToString() + "," + height.ToString());
      stream.Write(sequence, 0, sequence.Length);

      return stream.ToArray();
    }

    /// <summary>Converts milimeters to pixels.</summary>
    /// <param name="mm">Position in milimeters.</param>
    /// <returns>Position in pixels.</returns>
    private int MilimetersToPixels(double mm)
    {
      // 400 / 50 is 8 dots per millimetre; the cast truncates, so 12.5 mm gives 100 dots and 0.1
      // mm gives 0.
      return (int)(mm * 400 / 50); //200dpi printer
    }
  }
}
