// Stands in for Reader5.SendStructure.SenderForm, the maker's "send to meter" dialog (not in this
// repo). The meter is a folder (see ReaderSettings): the files are copied into the chosen meter's
// folder under their own names.
using System.Collections.Generic;
using System.IO;
using ComponentFactory.Krypton.Toolkit;

namespace Reader5.SendStructure
{
    public class SenderForm : ReaderForm
    {
        private readonly Dictionary<string, string> _files;

        /// <param name="files">File path to send, and the name shown for it.</param>
        public SenderForm(KryptonManager manager, string lang, Dictionary<string, string> files, ReaderSettings settings)
            : base(manager, lang, settings, "Send to meter", string.Join("\n", files.Values))
        {
            _files = files;
        }

        internal override bool Transfer(Meter meter)
        {
            foreach (string file in _files.Keys)
                File.Copy(file, Path.Combine(meter.Folder, Path.GetFileName(file)), true);
            return true;
        }
    }
}
