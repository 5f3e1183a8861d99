namespace ADODB
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base of Fields; the members used are declared on Fields itself.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("0000054D-0000-0010-8000-00AA006D2EA4")]
    public interface Fields20
    {
    }
}
