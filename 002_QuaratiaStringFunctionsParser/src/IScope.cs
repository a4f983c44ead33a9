namespace Quaratia.StringFunctionsParser
{
    /// <summary>
    /// The variables an expression may name; handed in by the caller.
    /// </summary>
    public interface IScope
    {
        /// <summary>
        /// The variable of that name, or null when the scope has none.
        /// </summary>
        IVariable GetVarByName(string name);
    }
}
