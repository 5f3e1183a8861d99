namespace ADODB
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Root of the ADO object interfaces; nothing here is called, so it carries no members.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("00000534-0000-0010-8000-00AA006D2EA4")]
    public interface _ADO
    {
    }
}
