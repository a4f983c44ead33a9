/*
 * Lets a task run unawaited while still observing any exception it faults with.
 */
using System.Threading.Tasks;

namespace Quaratia.Async
{
    public static class AxTask
    {
        public static void Ignore(this Task task)
        {
            task.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
