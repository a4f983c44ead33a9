using Quaratia.Diagnostics;
using Quaratia.IO;
using Quaratia.MathLib;
using System;

namespace Quaratia.GarbageCollection
{
	/// <summary>
	/// Callers add to BitmapCreations and BitmapSize; FullGCBitmap reads them, resets them, and
	/// decides when to collect.
	/// </summary>
	public static class AxGC
	{
		public static long BitmapSize;
		public static long BitmapCreations;
		static DateTime BitmapTime = DateTime.Now;

		/// <summary>
		/// Calls GC.Collect twice with GC.WaitForPendingFinalizers in between.
		/// Note we use this to fully finalize and destroy all unsafe objects.
		///
		/// Warning: too many calls to FullGC can cause slowdowns.
		/// </summary>
		public static void FullGC()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// The second collection reclaims objects whose finalizers only ran during the wait.
			GC.Collect();
		}

		/// <summary>
		/// Suppresses finalization for the given object. Note that this
		/// should be used sparingly in cases where managed object need to be freed
		/// up as soon as possible. This will still leave unmanaged references that
		/// need finalization. Generations problem is not addressed here.
		/// </summary>
		public static void SuppressFinalize(object obj)
		{
			GC.SuppressFinalize(obj);
		}

		/// <summary>
		/// Returns the number of creations that triggers a collection and outputs the size
		/// threshold. Lighter levels allow more creations before a collection, for example 5000 at
		/// VeryLight against 100 at Aggresive.
		/// </summary>
		public static long LevelToCreations(this GCLevel level, out long bitmapSize)
		{
			switch (level)
			{
				case GCLevel.VeryLight:
					bitmapSize = 200L * 1024 * 1024;
					return 5000;
				case GCLevel.Light:
					bitmapSize = 200L * 1024 * 1024;
					return 1000;
				case GCLevel.Aggresive:
					bitmapSize = 20L * 1024 * 1024;
					return 100;
				default:
					bitmapSize = 100L * 1024 * 1024;
					return 500; // desktop GCLevel.Normal
			}
		}

		public static void FullGCBitmap(GCLevel level = GCLevel.Normal)
		{
			var creationsPerGC = LevelToCreations(level, out var maxBitmapSize);
			if (BitmapCreations >= creationsPerGC || (BitmapSize > maxBitmapSize))
			{
				// A collection is forced only when the threshold was reached within 60 seconds of
				// the last reset; slower build-up just resets the counters.
				var collect = BitmapTime.IsWithinSeconds(60);
				if (IanDebug.RunDebug)
				{
					IanDebug.Log($"{BitmapCreations} RenderTargetBitmaps created at {(BitmapSize).ToMBString()} megapixels in the last {BitmapTime.SecondsFromNow():0.00} seconds... {(collect ? "Collecting." : "Not collecting.")}");
				}
				if (collect)
				{
					FullGC();
				}
				// The counters are reset even when no collection ran, so the next window starts
				// fresh.
				BitmapCreations = 0;
				BitmapSize = 0;
				BitmapTime = DateTime.Now;
			}
		}
	}
}
