// Stands in for Reader5.ReaderSettings, the meter-search settings of the maker's Reader5 library.
// A meter is a device: here a folder on this machine stands in for the meters. Each meter is a
// folder MeterDirectory\<group>\<model>_<serial no>\ (for example TelbetorPAT\PAT3000A_12345\),
// holding the meter's files and, when the meter has a PIN, a file named PIN with it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Reader5
{
    public class ReaderSettings
    {
        public enum DetectionType { Automatic }

        public enum MeterGroup { TelbetorPAT, Telbetor3G }

        public enum MeterModel { PAT500, PAT500AUT, PAT500RS, PAT500RSAUT, PAT1000BT, PAT1000BTAUT, PAT3000A }

        public DetectionType SearchType { get; set; }

        public List<MeterGroup> SearchGroup { get; set; }

        /// <summary>Models looked for; null or empty means any model of the searched groups.</summary>
        public List<MeterModel> SearchList { get; set; }

        /// <summary>Where files read from a meter are put.</summary>
        public string DefaultOutputDirectory { get; set; }

        /// <summary>
        /// The folder standing in for the meters: the READER5_METER_DIR environment variable, else
        /// Reader5\Meter under the user's local application data.
        /// </summary>
        public string MeterDirectory { get; set; } = Environment.GetEnvironmentVariable("READER5_METER_DIR") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Reader5", "Meter");

        /// <summary>Automatic detection: every meter folder of the searched groups and models.</summary>
        internal List<Meter> FindMeters()
        {
            List<Meter> meters = new List<Meter>();
            foreach (MeterGroup group in SearchGroup ?? new List<MeterGroup>())
            {
                string groupDir = Path.Combine(MeterDirectory, group.ToString());
                if (!Directory.Exists(groupDir))
                    continue;
                foreach (string dir in Directory.GetDirectories(groupDir))
                {
                    string name = Path.GetFileName(dir);
                    int sep = name.LastIndexOf('_');
                    if (sep <= 0)
                        continue;
                    string model = name.Substring(0, sep);
                    MeterModel m;
                    if (SearchList != null && SearchList.Count > 0 &&
                        !(Enum.TryParse(model, out m) && SearchList.Contains(m)))
                        continue;
                    meters.Add(new Meter { Folder = dir, Model = model, SerialNo = name.Substring(sep + 1) });
                }
            }
            return meters;
        }
    }

    /// <summary>One meter found in the meter folder.</summary>
    internal class Meter
    {
        public string Folder;
        public string Model;
        public string SerialNo;

        /// <summary>The meter's PIN, or null when it has none.</summary>
        public string Pin
        {
            get
            {
                string file = Path.Combine(Folder, "PIN");
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }
        }

        public override string ToString()
        {
            return Model + " (SN:" + SerialNo + ")";
        }
    }
}
