/*
 * UriParser subtype tagged with MonoTODO, having only an empty parameterless constructor.
 */
namespace Quaratia.Core;

[MonoTODO]
public class NetPipeStyleUriParser : UriParser
{
    public NetPipeStyleUriParser()
    {
    }
}
