/*
 * A weak event keeps one entry per handler: the handler's MethodInfo plus its target. The target
 * is held weakly by default, or strongly when weak is false. Invoke walks a snapshot of the list
 * in order. It drops entries whose target has been collected and calls the rest through
 * reflection. A static handler has no target, so it shares a sentinel held by a static field; that
 * keeps it alive forever and keeps it from being pruned. Remove also prunes dead entries while it
 * looks for matches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaratia.Linq;

namespace Quaratia.Event
{
	public class AxWeakEvent : AxWeakEvent<EventArgs>
	{
	}

	public class AxWeakEventBase
	{
		/// <summary>
		/// Static fields root this object, so STATIC_WEAK_REFERENCE's target is never collected.
		/// </summary>
		protected static readonly object STATIC_TARGET = new object();
		protected static readonly WeakReference STATIC_WEAK_REFERENCE = new WeakReference(STATIC_TARGET);
	}

	public class AxWeakEvent<T> : AxWeakEventBase where T : EventArgs
	{
		readonly List<EventInfo> _EventInfos = new List<EventInfo>();

		public void Add(Delegate del, bool weak = true)
		{
			_EventInfos.Add(new EventInfo(del, weak));
		}

		public void AddFirst(Delegate del)
		{
			_EventInfos.Insert(0, new EventInfo(del));
		}

		public void Remove(Delegate del)
		{
			// Iterating a copy allows removal inside the loop. Every matching entry is removed,
			// including duplicates added twice.
			foreach (var info in _EventInfos.ToList())
			{
				if (info.Target == null || info.Equals(del))
				{
					_EventInfos.Remove(info);
				}
			}
		}

		public void Clear()
		{
			_EventInfos.Clear();
		}

		public bool HasInfos()
		{
			return _EventInfos.AnyAndNotNull();
		}

		public void Invoke(object sender, T args)
		{
			// Handlers added or removed by a handler during this call do not change the current
			// pass.
			foreach (var info in _EventInfos.ToList())
			{
				if (info.Target == null)
				{
					_EventInfos.Remove(info);
					continue;
				}
				// An exception thrown by a handler comes out of MethodInfo.Invoke wrapped in
				// TargetInvocationException, and the handlers after it are not called.
				info.Invoke(sender, args);
			}
		}

		[System.Diagnostics.DebuggerDisplay("Target: {Target} -- Method: {Method}")]
		private class EventInfo
		{
			public WeakReference TargetWeakRef { get; }
			public object StrongTarget { get; }
			public MethodInfo Method { get; }

			public EventInfo(Delegate del, bool weak = true)
			{
				if (del.Target == null)
				{
					if (del.Method.IsStatic)
					{
						TargetWeakRef = STATIC_WEAK_REFERENCE;
					}
				}
				else if (weak)
				{
					TargetWeakRef = new WeakReference(del.Target);
				}
				else
				{
					// A strong target keeps the subscriber alive until Remove or Clear.
					StrongTarget = del.Target;
				}
				Method = del.Method;
			}

			/// <summary>
			/// A strong target wins; otherwise the weak reference yields null once the target is
			/// collected.
			/// </summary>
			public object Target => StrongTarget ?? TargetWeakRef.Target;

			public void Invoke(object sender, T args)
			{
				// The sentinel is mapped back to null because static methods must be invoked
				// without an instance. Target is read once; one collected since the caller's check
				// is skipped.
				var target = Target;
				if (target != null)
					Method.Invoke(target == STATIC_TARGET ? null : target, new[] { sender, args as object });
			}

			public bool Equals(Delegate other)
			{
				// A static handler's entry holds the sentinel where the delegate has no target.
				return Target == (other.Target ?? STATIC_TARGET) && Method == other.Method;
			}
		}
	}
}
