using System;
using System.IO;
using CyvoTix.PrinterManager;

namespace PrinterManager.Example
{
  /// <summary>Writes the SATO command bytes of one 50 mm label to a file (no printer is sent to).</summary>
  static class Program
  {
    static void Main(string[] args)
    {
      string file = args.Length > 0 ? args[0] : "label.bin";
      SequenceGenerator generator = new SequenceGenerator("pl");

      // The sequences are written in order: start, label content, quantity, stop.
      using (FileStream output = File.Create(file))
      {
        Write(output, generator.StartSequence());
        Write(output, generator.InsertText(2.0, 2.0, "Zażółć gęślą jaźń", 21));
        Write(output, generator.LineSequence(8.0, 2.0, 46.0, 0.5));
        Write(output, generator.GridSequence(10.0, 2.0, 2, 2, 12.0, 20.0));
        Write(output, generator.QRCodeSequence(10.0, 30.0, "https://example.org/label/1"));
        Write(output, generator.BmpImageSequence(24.0, null, 25.0));
        // One copy of the label.
        Write(output, generator.QuantitySequence(1));
        Write(output, generator.StopSequence());
      }
      Console.WriteLine(file + ": " + new FileInfo(file).Length + " bytes");
    }

    static void Write(Stream output, byte[] sequence)
    {
      output.Write(sequence, 0, sequence.Length);
    }
  }
}
