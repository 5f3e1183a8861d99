/*
 * Authentication modes for the CDO type, with explicit values 0 to 2.
 */
namespace CDO
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("cd000000-8b95-11d1-82db-00c04fb1625d", "CDO.CdoProtocolsAuthentication")]
    public enum CdoProtocolsAuthentication
    {
        cdoAnonymous = 0,
        cdoBasic = 1,
        cdoNTLM = 2
    }
}
