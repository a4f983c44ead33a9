using Quaratia.Linq;
using System.Collections.Generic;

namespace Quaratia.IO
{
	/// <summary>
	/// A folder node in the index tree; null dictionaries mean "no children" and "no items".
	/// </summary>
	public class Group
	{
		public string Name { get; set; }
		public Dictionary<string, Group> ChildGroups { get; set; }
		public Dictionary<string, MultiStoreItemInfo> Items { get; set; }

		/// <summary>
		/// Returns the items in the current directory.
		/// </summary>
		/// <param name="recurse">Set this to true to retrieve all items in the tree.</param>
		public List<MultiStoreItemInfo> GetItems(bool recurse = false)
		{
			if (!recurse)
				return Items?.Values.ToList() ?? new List<MultiStoreItemInfo>();

			var result = new List<MultiStoreItemInfo>();
			RecursiveMap(x => result.Add(x));
			return result;
		}

		public void RecursiveMap(AxAction<MultiStoreItemInfo> action)
		{
			RecursiveMapHelper(this, action);
		}

		/// <summary>
		/// Depth-first: a group's own items come before those of its child groups.
		/// </summary>
		private static void RecursiveMapHelper(Group current, AxAction<MultiStoreItemInfo> action)
		{
			if (current.Items != null)
			{
				foreach (var item in current.Items.Values)
					action(item);
			}

			if (current.ChildGroups != null)
			{
				foreach (var group in current.ChildGroups.Values)
					RecursiveMapHelper(group, action);
			}
		}

		public bool IsRootPackage =>
			RootPackageInfo != null;

		/// <summary>
		/// If the group is a root package directory (ie, a uuid directory with a package document stored in it),
		/// this will be the root package part.
		/// </summary>
		public MultiStoreItemInfo RootPackageInfo
		{
			get
			{
				return Items?.Values.FirstOrDefault(item => item.IsRootPackage);
			}
		}

		/// <summary>
		/// Null dictionaries count as empty, so a group created with neither is empty.
		/// </summary>
		public bool IsEmpty => (ChildGroups?.IsEmpty() ?? true) && (Items?.IsEmpty() ?? true);
		public bool ContainsGroup(string group)
		{
			// Searches the whole subtree by name, not only direct children.
			return ChildGroups?.Any(child => child.Key == group || child.Value.ContainsGroup(group)) ?? false;
		}
	}
}
