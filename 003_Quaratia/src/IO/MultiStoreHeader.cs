/*
 * Keeps the store's directory map: a tree of Group objects under Root whose leaves are
 * MultiStoreItemInfo entries, plus an id index (IdToItem), ids handed out but not yet stored
 * (ReservedIds) and a PageHeap of free page ranges. Items are placed by walking their key's path
 * segments, with groups created on the way, and every insert also indexes the item by id. Removing
 * or overwriting an item returns its page ranges to Heap, or, between BeginTransaction and
 * EndTransaction, holds them back until EndTransaction.
 */
using System.Collections.Generic;
using Quaratia.Linq;
using Quaratia.Core.Utils;
using Quaratia.Linq.Collections;
using System.Runtime.Serialization;
using Range = Quaratia.Core.Utils.Range;

namespace Quaratia.IO
{
	[DataContract]
	public class MultiStoreHeader
	{
		public MultiStoreHeader()
		{
			Root = new Group();
		}

		/// <summary>
		/// Page ranges of items removed during a transaction; they stay off Heap, and so are not
		/// offered as free space, until EndTransaction.
		/// </summary>
		private readonly List<Range> _PagesToBeFreed = new List<Range>();
		private bool _IsTransactionInProgress;

		public void BeginTransaction()
		{
			_IsTransactionInProgress = true;
		}

		public void EndTransaction()
		{
			// Releases all deferred ranges at once, then clears the list so the next transaction
			// starts empty.
			Heap.AddRange(_PagesToBeFreed);
			_PagesToBeFreed.Clear();
			_IsTransactionInProgress = false;
		}

		/// <summary>
		/// Items is just a surfaced view of the Root group's structure
		/// </summary>
		[DataMember]
		public IEnumerable<MultiStoreItemInfo> Items
		{
			get
			{
				return Root.GetItems(true);
			}
			// Adds each item through AddItem without clearing Root, so assigned items are merged
			// into the existing tree.
			set
			{
				foreach (var i in value)
					AddItem(i);
			}
		}

		/// <summary>
		/// Root is the root of the map
		/// </summary>
		[DataMember]
		public Group Root { get; set; }

		[DataMember]
		internal Dictionary<long, MultiStoreItemInfo> IdToItem { get; set; } = new Dictionary<long, MultiStoreItemInfo>();

		[DataMember]
		internal AxSet<long> ReservedIds { get; set; } = new AxSet<long>();

		[DataMember]
		public PageHeap Heap { get; set; } = new PageHeap();
		
		public static readonly string[] HEADER_PATH = { "Header" };

		[DataMember]
		public IEnumerable<MultiStoreKey> ItemKeys
		{
			get
			{
				return Items.Select(x => x.Key);
			}
		}

		/// <summary>
		/// Uses Dictionary.Add, so a second item with the same last segment in the same group
		/// throws; the key indexer replaces it instead.
		/// </summary>
		public void AddItem(MultiStoreItemInfo item)
		{
			var group = GetGroup(item.Key, true);
			if (group.Items == null)
				group.Items = new Dictionary<string, MultiStoreItemInfo>();
			group.Items.Add(item.Key.Path.Last(), item);
			IndexById(item);
		}

		public Group GetGroup(MultiStoreKey key, bool create)
		{
			// Passes Path.Length - 1 so the walk stops at the parent group and the last segment
			// stays the item name; ["Packages","abc","package"] yields the group
			// Root/Packages/abc.
			return GetGroup(key.Path, create, key.Path.Length - 1);
		}

		public Group GetGroup(string[] path, bool create, int pathCount = -1)
		{
			// A negative pathCount walks every segment, so the result is the group named by the
			// whole path, as ContainsGroup needs.
			var count = pathCount >= 0 ? pathCount : path.Length;
			var current = Root;
			for (var i = 0; i < count; i++)
			{
				var section = path[i];
				if (create && current.ChildGroups == null)
				{
					current.ChildGroups = new Dictionary<string, Group>();
					current.ChildGroups[section] = new Group { Name = section };
					current = current.ChildGroups[section];
					continue;
				}
				if (!create && current.ChildGroups == null)
				{
					return null;
				}
				var next = current.ChildGroups.ValueOrDefault(section);
				if (next == null)
				{
					if (create)
					{
						if (current.ChildGroups == null)
						{
							current.ChildGroups = new Dictionary<string, Group>();
						}
						current.ChildGroups[section] = new Group { Name = section };
						current = current.ChildGroups[section];
						continue;
					}
					return null;
				}
				current = next;
			}
			return current;
		}

		public bool ContainsGroup(MultiStoreKey key)
		{
			return GetGroup(key.Path, false) != null;
		}

		public void DeleteItem(MultiStoreItemInfo item)
		{
			DeleteItem(item.Key);
		}

		public void DeleteItem(MultiStoreKey key)
		{
			DeletePath(key.Path);
		}

		private void CleanupItem(MultiStoreItemInfo item)
		{
			if (!_IsTransactionInProgress)
				Heap.AddRange(item.PageRanges);
			else
				_PagesToBeFreed.AddRange(item.PageRanges);
			IdToItem.Remove(item.Id);
		}

		/// <summary>
		/// Every segment but the last must name an existing group, since the walk uses the
		/// dictionary indexer; the last segment may name an item or a whole group.
		/// </summary>
		public void DeletePath(string[] path)
		{
			// Get groups down to the parent group.
			var groups = new List<Group>();
			var current = Root;
			groups.Add(current);
			for (var i = 0; i < path.Length - 1; i++)
			{
				current = current.ChildGroups[path[i]];
				groups.Add(current);
			}
			var currentName = path.Last();
			var item = current.Items?.ValueOrDefault(currentName);
			// If the item exists in items, we're done.
			if (item != null)
			{
				current.Items.Remove(currentName);
				CleanupItem(item);
			}
			// Otherwise, we want to remove it from the child groups.
			else
			{
				// The name is not an item, so it is treated as a group and each item anywhere
				// below it is freed before the group is dropped.
				foreach (var i in current.ChildGroups[currentName].GetItems(true))
					CleanupItem(i);
				current.ChildGroups.Remove(currentName);
			}
			// Cleanup adjacent groups.
			for (var j = groups.Count - 2; j >= 0; j--)
			{
				// Walks from the parent upward, removing each group left empty; for path
				// ["A","B","x"], groups is [Root, A, B], so B is removed if empty and then A if
				// that left it empty.
				var parent = groups[j];
				var child = groups[j + 1];
				if (child.IsEmpty)
					parent.ChildGroups.Remove(child.Name);
			}
		}

		public MultiStoreItemInfo GetItem(MultiStoreKey key)
		{
			Group group;
			return GetItem(key, out group);
		}

		private MultiStoreItemInfo GetItem(MultiStoreKey key, out Group group)
		{
			group = GetGroup(key, false);
			return group?.Items?.ValueOrDefault(key.Path.Last());
		}

		public MultiStoreItemInfo this[MultiStoreKey key]
		{
			get
			{
				return GetItem(key);
			}
			// Key.Path == HEADER_PATH compares array references, so only keys built on that very
			// array are skipped. Replacing an existing item first frees its pages and removes its
			// id.
			set
			{
				// Sometimes the header tries to encrypt itself.
				if (key.Path == HEADER_PATH)
					return;

				var group = GetGroup(key, true);
				var name = key.Path.Last();
				MultiStoreItemInfo existing = null;
				if (group.Items != null)
				{
					existing = group.Items.ValueOrDefault(name);
					if (existing != null)
						CleanupItem(existing);
				}
				else
					group.Items = new Dictionary<string, MultiStoreItemInfo>();
				group.Items[name] = value;
				IndexById(value);
			}
		}

		/// <summary>
		/// Storing an id ends the reservation GetNextPartId made for it.
		/// </summary>
		private void IndexById(MultiStoreItemInfo value)
		{
			IdToItem[value.Id] = value;
			ReservedIds.Remove(value.Id);
		}

		/// <summary>
		/// Adds an index entry for each item in the tree; entries already in IdToItem are kept.
		/// </summary>
		public void LoadIndex()
		{
			Root.RecursiveMap(IndexById);
		}

		public MultiStoreItemInfo this[int itemId]
		{
			get
			{
				return IdToItem.ValueOrDefault(itemId);
			}
		}

		/// <summary>
		/// Increments LastPartId until an id is neither stored nor reserved, then reserves it; with
		/// LastPartId 4 and ids 5 and 6 stored, it returns 7.
		/// </summary>
		public long GetNextPartId()
		{
			long nextId;
			do
			{
				nextId = ++LastPartId;
			} while (IdToItem.ContainsKey(nextId) || ReservedIds.Contains(nextId));
			ReservedIds.Add(nextId);
			return nextId;
		}

		/// <summary>
		/// Not a data member, so after deserialization it starts at 0 and the loop skips past used
		/// ids.
		/// </summary>
		private long LastPartId;
	}
}
