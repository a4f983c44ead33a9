/*
 * Declares a public UriParser subtype with only an empty parameterless constructor.
 */
namespace Quaratia.Core;

public class GopherStyleUriParser : UriParser
{
    public GopherStyleUriParser()
    {
    }
}
