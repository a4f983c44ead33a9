/*
 * A variable that IScope.GetVarByName returns; it reports only HasError.
 */
namespace Quaratia.StringFunctionsParser
{
    public interface IVariable
    {
        bool HasError();
    }
}
