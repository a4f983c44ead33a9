/*
 * Debug-time bookkeeping for finding leaks. RecordMemTrace stores the caller's stack trace and
 * type name keyed by the object's hash code, and RemoveMemTrace drops that entry. Entries still in
 * MemLeakIdToTrace therefore belong to objects that were recorded and never removed.
 * BlockDebugMemLeak hands a setter and the current value of BlockRecordMemLeak to Trapper.Guard,
 * and while that flag is true both calls return early. Cache pools are registered through weak
 * references, and ClearCachePools empties each pool that is still alive.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Quaratia.Linq;
using Quaratia.Linq.Collections;
using Quaratia.Utils;
using System;

namespace Quaratia.Diagnostics
{
    public static class CoreDebug
    {
        public static bool BlockRecordMemLeak { get; private set; }
        public static IDisposable BlockDebugMemLeak()
        {
            return Trapper.Guard(v => BlockRecordMemLeak = v, BlockRecordMemLeak);
        }

        /// <summary>
        /// Keys are GetHashCode values, so two objects with equal hash codes share one entry and
        /// the later record overwrites the earlier one.
        /// </summary>
        static Dictionary<long, (string StackTrace, string what)> _MemLeakIdToTrace;
        public static Dictionary<long, (string StackTrace, string what)> MemLeakIdToTrace => _MemLeakIdToTrace ?? (_MemLeakIdToTrace = new Dictionary<long, (string, string)>());
        
        static AxSet<Type> _MemLeakCheckedTypes;
        public static AxSet<Type> MemLeakCheckedTypes => _MemLeakCheckedTypes ?? (_MemLeakCheckedTypes = new AxSet<Type>());

        /// <summary>
        /// Calls to this method are compiled away unless DEBUG is defined where they are made.
        /// </summary>
        [Conditional("DEBUG")]
        public static void RecordMemTrace(object obj)
        {
            if (BlockRecordMemLeak) return;
            var t = obj.GetType();
            MemLeakCheckedTypes.Add(t);
            // The indexer replaces any existing entry, so recording the same object twice keeps
            // only the newest trace.
            MemLeakIdToTrace[obj.GetHashCode()] = (Environment.StackTrace, t.ToString());
        }

        [Conditional("DEBUG")]
        public static void RemoveMemTrace(object obj)
        {
            if (BlockRecordMemLeak) return;
            // An object that was never recorded finds no key and leaves the dictionary unchanged.
            MemLeakIdToTrace.Remove(obj.GetHashCode());
        }

		/// <summary>
		/// In an attempt to track down which listener is not being removed, we keep track of certain objects here.
		/// We do a weak reference because we don't want this to keep anything alive that means that we didn't
		/// correctly remove a listener.
		/// </summary>
		public static readonly List<WeakReference<object>> WEAK_REFERENCED_OBJECTS = new List<WeakReference<object>>();

		[Conditional("DEBUG")]
        public static void AddWeakReferenceFor(params object[] objs)
        {
	        objs.ForEach(obj => WEAK_REFERENCED_OBJECTS.Add(new WeakReference<object>(obj)));
        }

        /// <summary>
        /// Weak references keep this registry from holding pools alive. Dead references are skipped
        /// but stay in the list.
        /// </summary>
        static readonly List<WeakReference<ICachePool>> CACHE_POOLS = new List<WeakReference<ICachePool>>();
        public static void RegisterCachePool(ICachePool pool)
        {
            CACHE_POOLS.Add(new WeakReference<ICachePool>(pool));
        }

        public static int ClearCachePools()
        {
            var count = 0;
            foreach (var poolRef in CACHE_POOLS)
            {
	            if (!poolRef.TryGetTarget(out var pool)) continue;
                // Count is read before Clear, so the result is the number of items dropped: pools
                // holding 3 and 5 items return 8.
                count += pool.Count;
                pool.Clear();
            }

            return count;
        }

        public static void PrintOrLogTestMessage(string message)
        {
        }
    }
}
