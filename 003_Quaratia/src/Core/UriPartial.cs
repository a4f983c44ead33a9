namespace Quaratia.Core
{
    //
    // Summary:
    //     Specifies the parts of a System.Uri.
    public enum UriPartial
    {
        //
        // Summary:
        //     The end of the Scheme section and the beginning of the System.Uri.UserInfo,
        //     System.Uri.Host, or System.Uri.Authority sections, of the System.Uri instance.
        Scheme = 0,
        //
        // Summary:
        //     The end of the System.Uri.Authority section of the System.Uri instance.
        Authority = 1,
        //
        // Summary:
        //     The end of the path section and the beginning of the query or fragment section
        //     (?...).#..., of the System.Uri instance.
        Path = 2,
        //
        // Summary:
        //     The end of the query section and the beginning of the fragment section (#...)
        //     of the System.Uri instance.
        Query = 3
    }
}
