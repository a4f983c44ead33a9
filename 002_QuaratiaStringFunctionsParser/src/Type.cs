namespace Quaratia.StringFunctionsParser
{
    /// <summary>
    /// The type of a parsed node. Unknown is the default, so a DesiredType never set is not numeric.
    /// </summary>
    public enum Type
    {
        Unknown,
        Int,
        Float,
        String,
        Boolean,
        Error,
        Date,
        Class,
        ItemProp,
        Item,
        Widget
    }
}
