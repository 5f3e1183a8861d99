/*
 * Embedded COM interop interface for a field. TypeIdentifier and its Guid let it count as the same
 * type as matching declarations in other assemblies.
 */
namespace ADODB
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, DefaultMember("Value"), Guid("00000569-0000-0010-8000-00AA006D2EA4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Field : Field20
    {
        /// <summary>
        /// DispId 0 makes Value the default dispatch member. It is marshaled as a VARIANT.
        /// </summary>
        [DispId(0)]
        object Value { [return: MarshalAs(UnmanagedType.Struct)] [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }
}
