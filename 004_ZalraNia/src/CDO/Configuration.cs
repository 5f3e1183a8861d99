namespace CDO
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Late-bound (IDispatch): members are found by name, so only the one used is declared.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("CD000022-8B95-11D1-82DB-00C04FB1625D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IConfiguration
    {
        ADODB.Fields Fields { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
