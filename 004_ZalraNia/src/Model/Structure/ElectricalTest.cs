/*
 * Represents one measurement within a Test, holding its ElectricalResults and attached Files.
 * MainResult and MainLimit turn the results into display text chosen by Type, and HasLimit follows
 * MainLimit. Type is compared case-insensitively and must be non-null, since each of these calls
 * ToLower on it.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.ObjectModel;

namespace ZalraNia.Model.Structure
{
    public class ElectricalTest 
    {
        #region Constructor
        public ElectricalTest()
        {
            ElectricalResults = new ObservableCollection<ElectricalResult>();
            Files = new ObservableCollection<TestFile>();
        }
        #endregion

        #region Properties

        [Key]
        public long Id { get; set; }
        [Column("TestId")]
        public virtual Test Parent { get; set; }
        public Evaluation Evaluation { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Unmapped display field that is not stored with the test.
        /// </summary>
        [NotMapped]
        public string TypeCount { get; set; }
        public DateTime? Date { get; set; }
        /// <summary>
        /// True when MainLimit finds a non-empty limit value; a visual inspection never has one.
        /// </summary>
        public bool HasLimit
        {
            get { return !string.IsNullOrEmpty(MainLimit); }
        }
        public string MainResult
        {
            get
            {
                string retValue = string.Empty;
                // Types other than visual inspection, power and RCD show the first IsDefault
                // result's Value, then the first result's Value, else an empty string.
                ElectricalResult mainResult = GetMainResult();
                // A visual inspection shows a check mark for PASS and an empty box for any other
                // evaluation.
                if (Type.ToLower() == "visualinspection")
                {
                    if (Evaluation == Evaluation.PASS )
                        retValue = "✔";
                    else
                        retValue = "☐";
                }
                else if (Type.ToLower() == "power" || Type.ToLower() == "rcd")
                {

                    // Power and RCD list every keyed result except "clamp" (any case), one "Key:
                    // Value" per line. For example, U=230, CLAMP=5 and I=0.2 give "U: 230\nI:
                    // 0.2\n".
                    foreach ( ElectricalResult er in ElectricalResults)
                    {
                        if (er != null && !string.IsNullOrEmpty(er.Key) && er.Key.ToLower() != "clamp")
                            retValue += er.Key + ": " + er.Value + "\n";
                    }


                }
                else if (mainResult != null)
                    retValue = mainResult.Value;
                else if (ElectricalResults.Count > 0)

                    retValue = ElectricalResults[0].Value;
                return retValue;
            }
        }
        public string MainLimit
        {
            get
            {
                string retValue = string.Empty;
                if (Type.ToLower() == "visualinspection")
                    retValue = string.Empty;
                else
                {
                    ElectricalResult mainResult = GetMainLimit();
                    if (mainResult != null)
                        retValue = mainResult.Value;
                }
                return retValue;
            }
        }

        private ElectricalResult GetMainResult()
        {
            if (Type.ToLower() != "visualinspection")
            return ElectricalResults.Where(v => v.IsDefault == true).FirstOrDefault();
            return null;
        }
        /// <summary>
        /// Picks the first result flagged IsLimit or keyed exactly "LIMIT" or "LIM"; the key match
        /// is case-sensitive.
        /// </summary>
        private ElectricalResult GetMainLimit()
        {
            if (Type.ToLower() != "visualinspection")
            return ElectricalResults.Where(v => v.IsLimit == true || v.Key == "LIMIT" || v.Key == "LIM" ).FirstOrDefault();
            return null;
        }
        public virtual ObservableCollection<ElectricalResult> ElectricalResults { get; set; }
        public virtual ObservableCollection<TestFile> Files { get; set; }
        /// <summary>
        /// False when Files is null as well as when it is empty.
        /// </summary>
        public bool HasFiles
        {
            get
            {
                return Files != null && Files.Count > 0;
            }
        }
        #endregion 

    }
  
}
