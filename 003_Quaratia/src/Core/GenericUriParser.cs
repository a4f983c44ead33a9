/*
 * UriParser subtype built from a GenericUriParserOptions value; its constructor body is empty.
 */
namespace Quaratia.Core;

public class GenericUriParser : UriParser
{
    public GenericUriParser(GenericUriParserOptions options)
    {
    }
}
