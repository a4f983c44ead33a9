/*
 * Keeps weak references to registered cache pools and disposable objects, so one AutoDispose call
 * can clear every pool and dispose every object still alive without the registration keeping them
 * from garbage collection.
 */
using System;
using System.Collections.Generic;
using Quaratia.Linq;
using Quaratia.Linq.Collections;

namespace Quaratia.Utils
{
    public static class CacheUtils
    {

        ////////////////////////////////////////////////////
        //A method of entry for universal purging of static references

        private static readonly List<WeakReference<ICachePool>> AUTO_CLEAR_POOLS = new List<WeakReference<ICachePool>>();
        /// <summary>
        /// Registration only adds a weak reference; a pool registered twice is cleared twice.
        /// </summary>
        public static void RegisterAutoCleanCachePool(ICachePool pool) { AUTO_CLEAR_POOLS.Add(new WeakReference<ICachePool>(pool)); }

        private static readonly List<WeakReference<IDisposable>> AUTO_DISPOSE_OBJECTS = new List<WeakReference<IDisposable>>(); 
        public static void RegisterAutoDisposeObjects(params IDisposable[] objects) { objects.ForEach(obj => AUTO_DISPOSE_OBJECTS.Add(new WeakReference<IDisposable>(obj))); }

        /// <summary>
        /// Pools are cleared before objects are disposed, and targets already collected are
        /// skipped. The lists are not emptied, so a later call reaches the same live objects again.
        /// </summary>
        public static void AutoDispose()
        {
            foreach (var weakRef in AUTO_CLEAR_POOLS)
            {
                ICachePool pool;
                if (weakRef.TryGetTarget(out pool))
                    pool.Clear();
            }

            foreach (var weakRef in AUTO_DISPOSE_OBJECTS)
            {
                IDisposable obj;
                if (weakRef.TryGetTarget(out obj))
                    obj.Dispose();
            }
        }
    }
} // namespace Quaratia.Utils
