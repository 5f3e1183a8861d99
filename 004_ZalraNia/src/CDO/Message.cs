namespace CDO
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Late-bound (IDispatch): members are found by name, so only the ones Mailer uses are declared.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("CD000020-8B95-11D1-82DB-00C04FB1625D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMessage
    {
        string From { get; set; }
        string To { get; set; }
        string Subject { get; set; }
        string HTMLBody { get; set; }
        IConfiguration Configuration { [return: MarshalAs(UnmanagedType.Interface)] get; }
        void Send();
    }

    /// <summary>
    /// new Message() creates the CDO.Message COM class; where COM doesn't exist this throws.
    /// </summary>
    [ComImport, Guid("CD000020-8B95-11D1-82DB-00C04FB1625D"), CoClass(typeof(MessageClass))]
    public interface Message : IMessage
    {
    }

    [ComImport, Guid("CD000001-8B95-11D1-82DB-00C04FB1625D"), ClassInterface(ClassInterfaceType.None)]
    public class MessageClass
    {
    }
}
