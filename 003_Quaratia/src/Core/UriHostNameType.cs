namespace Quaratia.Core
{
    //
    // Summary:
    //     Defines host name types for the System.Uri.CheckHostName(System.String) method.
    public enum UriHostNameType
    {
        //
        // Summary:
        //     The host type is not specified.
        Unknown = 0,
        //
        // Summary:
        //     The host is set, but the type cannot be determined.
        Basic = 1,
        //
        // Summary:
        //     The host name is a domain name system (DNS) style host name.
        Dns = 2,
        //
        // Summary:
        //     The host name is an Internet Protocol (IP) version 4 host address.
        IPv4 = 3,
        //
        // Summary:
        //     The host name is an Internet Protocol (IP) version 6 host address.
        IPv6 = 4
    }
}
