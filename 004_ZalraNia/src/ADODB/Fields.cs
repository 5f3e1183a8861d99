/*
 * Dispatch interface over a collection of fields: an indexer returns a Field, and Update is
 * dispatch id 5.
 */
namespace ADODB
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("00000564-0000-0010-8000-00AA006D2EA4"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Fields : Fields20
    {
        /// <summary>
        /// Index travels as a VARIANT through dispatch id 0, the collection's default member.
        /// </summary>
        [DispId(0)]
        Field this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void Update();
    }
}
