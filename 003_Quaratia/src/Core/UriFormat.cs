namespace Quaratia.Core
{
    //
    // Summary:
    //     Specifies how a Uniform Resource Identifier (URI) is handled and formatted by
    //     the System.Uri.GetComponents(System.UriComponents,System.UriFormat) method.
    public enum UriFormat
    {
        //
        // Summary:
        //     The URI is returned with escaping applied.
        UriEscaped = 1,
        //
        // Summary:
        //     The URI is returned in its original, unescaped form.
        Unescaped = 2,
        //
        // Summary:
        //     The URI is returned unescaped except for those characters using an escaped
        //     representation in the original string. Character sequences that are considered
        //     unsafe are escaped.
        SafeUnescaped = 3
    }
}
