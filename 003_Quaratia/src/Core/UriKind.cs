namespace Quaratia.Core
{
    //
    // Summary:
    //     Indicates the type of a System.Uri.
    public enum UriKind
    {
        //
        // Summary:
        //     The kind of the Uniform Resource Identifier (URI) is indeterminate.
        RelativeOrAbsolute = 0,
        //
        // Summary:
        //     The Uniform Resource Identifier (URI) is an absolute URI.
        Absolute = 1,
        //
        // Summary:
        //     The Uniform Resource Identifier (URI) is a relative URI.
        Relative = 2
    }
}
