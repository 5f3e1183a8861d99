/*
 * Send methods for the CDO type, starting at 1 with no zero member.
 */
namespace CDO
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("cd000000-8b95-11d1-82db-00c04fb1625d", "CDO.CdoSendUsing")]
    public enum CdoSendUsing
    {
        cdoSendUsingPickup = 1,
        cdoSendUsingPort = 2
    }
}
