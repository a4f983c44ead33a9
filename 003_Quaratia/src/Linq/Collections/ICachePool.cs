/*
 * Pool contract with only Clear and a Count of held entries.
 */
namespace Quaratia.Linq.Collections
{
    public interface ICachePool
    {
        void Clear();
        int Count { get; }
    }
}
