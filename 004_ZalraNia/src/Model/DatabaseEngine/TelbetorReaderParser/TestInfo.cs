using ZalraNia.Model.Structure;

namespace ZalraNia.Model.DatabaseEngine.TelbetorReaderParser
{
    /// <summary>
    /// The device a group of imported meter tests belongs to. It is a dictionary key and compares
    /// by reference, so the same barcode read from two files gives two keys.
    /// </summary>
    public class TestInfo
    {
        #region Properties
        public string Barcode { get; set; }
        /// <summary>
        /// New device node named after the meter's record, used when the chosen customer has no
        /// device with this barcode.
        /// </summary>
        public Tree DefaultDevice { get; set; }
        #endregion
    }
}
