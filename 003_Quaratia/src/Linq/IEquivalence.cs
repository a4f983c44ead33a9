/*
 * Contract for checking whether two implementers are equivalent, separate from Equals.
 */
namespace Quaratia.Linq
{
    public interface IEquivalence
    {
        bool IsEquivalentTo(IEquivalence other);
    }
}
