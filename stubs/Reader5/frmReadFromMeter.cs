// Stands in for Reader5.OdczytZMiernika.frmReadFromMeter, the maker's "read from meter" dialog
// (not in this repo). The meter is a folder (see ReaderSettings): its .client files are copied
// and its .PAT memory dumps are parsed into .val6 files, all into DefaultOutputDirectory under
// names starting with "tmpPATFILE".
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace Reader5.OdczytZMiernika
{
    public class frmReadFromMeter : ReaderForm
    {
        /// <summary>The files read from the meter; null until a meter has been read.</summary>
        public List<string> RetrievedFiles { get; private set; }

        public frmReadFromMeter(KryptonManager manager, string lang, CallbackDelegate getPin, PinDelegate setPin, ReaderSettings settings)
            : base(manager, lang, settings, "Read from meter", null)
        {
            GetPinDelegate = getPin;
            SetPinDelegate = setPin;
        }

        internal override bool Transfer(Meter meter)
        {
            List<string> files = new List<string>();
            List<string> errors = new List<string>();
            string outDir = Settings.DefaultOutputDirectory;
            Directory.CreateDirectory(outDir);
            foreach (string file in Directory.GetFiles(meter.Folder))
            {
                string ext = Path.GetExtension(file).ToLower();
                if (ext != ".client" && ext != ".pat")
                    continue;
                string copy = Path.Combine(outDir, "tmpPATFILE_" + Path.GetFileName(file));
                File.Copy(file, copy, true);
                if (ext == ".client")
                {
                    files.Add(copy);
                    continue;
                }
                ParseFile parser = new ParseFile(copy, Lang, outDir);
                parser.Val6FilePath += path => files.Add(path);
                parser.ParseError += error => errors.Add(Path.GetFileName(file) + ": " + error);
                parser.StartParse();
                File.Delete(copy);
            }
            if (errors.Count > 0)
                MessageBox.Show(this, string.Join("\n", errors), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            RetrievedFiles = files;
            return true;
        }
    }
}
