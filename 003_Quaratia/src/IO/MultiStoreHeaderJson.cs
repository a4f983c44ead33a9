/*
 * Writes the header by hand through JsonWriter: the header is an object holding the Root group
 * tree and the heap, each group nests its child groups and items as objects keyed by name, and
 * each item writes its key, id, write time, page ranges and sizes. Null child or item dictionaries
 * are written as JSON null rather than left out.
 */
namespace Quaratia.IO
{
	public static class MultiStoreHeaderJson
	{
		public static void ToJson(this MultiStoreItemInfo item, JsonWriter writer)
		{
			using (writer.UsingObject())
			{
				writer.WriteKey("Key");
				item.Key.ToJson(writer);
				writer.WriteKeyAndValue("Id", item.Id);
				// The "o" format is the round-trip ISO 8601 form, keeping fractional seconds and
				// the DateTimeKind offset.
				writer.WriteKeyAndValue("LastWriteTime", item.LastWriteTime.ToString("o"));
				writer.WriteKey("PageRanges");
				// Each range is written as a two-element array [Start, Length].
				using (writer.UsingArray())
					foreach (var range in item.PageRanges)
						using (writer.UsingArray())
						{
							writer.WriteValue(range.Start);
							writer.WriteValue(range.Length);
						}
				// StartPage is left out entirely when it has no value.
				if (item.StartPage != null)
					writer.WriteKeyAndValue("StartPage", (long)item.StartPage);
				writer.WriteKeyAndValue("Length", item.Length);
				writer.WriteKeyAndValue("Crc32", item.Crc32);
			}
		}

		public static void ToJson(this MultiStoreKey key, JsonWriter writer)
		{
			using (writer.UsingObject())
			{
				writer.WriteKey("Path");
				using (writer.UsingArray())
				{
					foreach (var s in key.Path)
						writer.WriteValue(s);
				}
			}
		}

		/// <summary>
		/// Only Root and Heap are written; IdToItem and ReservedIds are not.
		/// </summary>
		public static void ToJson(this MultiStoreHeader header, JsonWriter writer)
		{
			using (writer.UsingObject())
			{
				writer.WriteKey("Root");
				header.Root.ToJson(writer);
				writer.WriteKey("Heap");
				header.Heap.ToJson(writer);
			}
		}

		public static void ToJson(this PageHeap heap, JsonWriter writer)
		{
			using (writer.UsingObject())
			{
				writer.WriteKey("Ranges");
				using (writer.UsingArray())
					foreach (var range in heap.Ranges)
						using (writer.UsingArray())
						{
							writer.WriteValue(range.Start);
							writer.WriteValue(range.Length);
						}
			}
		}

		public static void ToJson(this Group g, JsonWriter writer)
		{
			using (writer.UsingObject())
			{
				writer.WriteKeyAndValue("Name", g.Name, true);
				writer.WriteKey("ChildGroups");
				if (g.ChildGroups == null)
					writer.WriteNull();
				else
					using (writer.UsingObject())
						foreach (var child in g.ChildGroups)
						{
							writer.WriteKey(child.Key);
							child.Value.ToJson(writer);
						}
				writer.WriteKey("Items");
				if (g.Items == null)
					writer.WriteNull();
				else
					using(writer.UsingObject())
						foreach (var item in g.Items)
						{
							writer.WriteKey(item.Key);
							item.Value.ToJson(writer);
						}
			}
		}
	}
}
