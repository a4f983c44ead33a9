namespace Quaratia.Core
{
    //
    // Summary:
    //     Defines whether Internationalized Domain Names (IDNs) are used in the International
    //     Resource Identifiers (IRIs).
    public enum UriIdnScope
    {
        //
        // Summary:
        //     Internationalized Domain Names (IDNs) are not used in the International Resource
        //     Identifiers (IRIs). This value causes an Internationalized Resource Identifier
        //     (IRI) to be treated as an Uniform Resource Identifier (URI).
        None = 0,
        //
        // Summary:
        //     Internationalized Domain Names (IDNs) are used in the International Resource
        //     Identifiers (IRIs) but only for non-intranet URIs.
        AllExceptIntranet = 1,
        //
        // Summary:
        //     Internationalized Domain Names (IDNs) are always used in the International Resource
        //     Identifiers (IRIs).
        All = 2
    }
}
