/*
 * UriParser subtype whose only behavior is keeping the scheme name passed to its constructor.
 */
using System;

namespace Quaratia.Core;

internal class DefaultUriParser : UriParser
{
    private string scheme_name;

    public DefaultUriParser()
    {
    }

    public DefaultUriParser(string scheme)
    {
        scheme_name = scheme;
    }
}
