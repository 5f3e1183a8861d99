/*
 * Base dispatch interface for a field, extending _ADO. Value is its only declared member.
 */
namespace ADODB
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("0000054C-0000-0010-8000-00AA006D2EA4"), DefaultMember("Value")]
    public interface Field20 : _ADO
    {
        /// <summary>
        /// This is also dispatch id 0, so Field redeclares the same default member.
        /// </summary>
        [DispId(0)]
        object Value { [return: MarshalAs(UnmanagedType.Struct)] [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }
}
