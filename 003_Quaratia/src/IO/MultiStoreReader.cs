/*
 * Builds a MultiStoreHeader by walking a Json.NET token stream by hand rather than deserializing
 * it. LoadHeader reads the top-level object and passes each property to LoadHeaderProperty, which
 * goes into LoadGroup for the group tree and LoadPageHeap for the free-page heap. Groups recurse
 * through child groups and load each item's info, key and page ranges, while other properties are
 * skipped by the Discard helpers. Each property loader starts with the reader on the property name
 * and returns with it on the last token of that value. The caller's single Read then lands on the
 * next property name or the closing EndObject.
 */
namespace Quaratia.IO
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using Quaratia.Core.Utils;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Quaratia.IO;
    using Quaratia.Linq;

    public static class MultiStoreReader
    {
        public static MultiStoreHeader LoadHeader(JsonReader reader) {
            var header = new MultiStoreHeader();


            // Starting from a reader that has read nothing, the two Reads land on the opening
            // StartObject and then on the first property name; an empty object ends the loop at
            // once on its EndObject.
            reader.Read();
            reader.Read();

            while (reader.TokenType != JsonToken.EndObject) {
                LoadHeaderProperty(reader, header, (string)reader.Value);
                reader.Read();
            }

            // LoadIndex is called once, after all properties are in, so it runs on the finished
            // header whatever order the properties had in the JSON.
            header.LoadIndex();
            return header;
        }

        /// <summary>
        /// On entry the reader sits on the property name. The values of unknown names are read and
        /// dropped.
        /// </summary>
        public static void LoadHeaderProperty(JsonReader reader, MultiStoreHeader header, string prop) {
            switch (prop) {
            case "Root":
                // This Read moves from the property name onto the value's StartObject, where
                // LoadGroup and LoadPageHeap expect to begin; both return on that object's
                // EndObject.
                reader.Read();
                header.Root = LoadGroup(reader);
                return;
            case "Heap":
                reader.Read();
                header.Heap = LoadPageHeap(reader);
                return;
            // These values are consumed and dropped like unknown ones, and may be objects or
            // arrays of any depth, which DiscardNextValue walks to their end.
            case "IdToItem":
            case "Items":
            case "ReservedIds":
            case "ItemKeys":
                DiscardNextValue(reader);
                return;
            default:
                DiscardNextValue(reader);
                return;
            }
        }

        /// <summary>
        /// With read true the reader starts on a property name and is moved onto the value; with
        /// read false it is already on the value. A scalar stays the current token, while an object
        /// or array is walked to its matching end, so the reader always ends on the value's last
        /// token.
        /// </summary>
        static void DiscardNextValue(JsonReader reader, bool read=true) {
            if (read)
                reader.Read();

            if (reader.TokenType == JsonToken.StartObject)
                DiscardObject(reader);
            else if (reader.TokenType == JsonToken.StartArray)
                DiscardArray(reader);
        }

        static void DiscardObject(JsonReader reader) {
            while (true) {

                // Each pass reads a property name or the closing EndObject, then moves onto that
                // property's value and discards it in place, recursing for nested objects and
                // arrays.
                reader.Read();

                if (reader.TokenType == JsonToken.EndObject)
                    return;

                reader.Read();

                if (reader.TokenType == JsonToken.EndObject)
                    return;

                DiscardNextValue(reader, read:false);
            }
        }

        static void DiscardArray(JsonReader reader) {
            while (true) {
                // Each Read gives the next element or the closing EndArray: for [1,[2,3]] the
                // passes skip 1, then walk the inner array to its EndArray, and the third Read
                // stops on the outer EndArray.
                reader.Read();
                if (reader.TokenType == JsonToken.EndArray)
                    return;

                DiscardNextValue(reader, read:false);
            }
        }

        static PageHeap LoadPageHeap(JsonReader reader) {
            var heap = new PageHeap();

            // Entered on the heap's StartObject; this Read moves to the first property name, and
            // the loop stops on the heap's EndObject.
            reader.Read();
            while (reader.TokenType != JsonToken.EndObject) {
                LoadPageHeapProperty(reader, heap, (string) reader.Value);
                reader.Read();
            }

            return heap;
        }

        static void LoadPageHeapProperty(JsonReader reader, PageHeap heap, string prop) {
            switch (prop) {
            case "Ranges":
                // SetRangeList keeps the loaded list as it is, without merging or reordering
                // through Add, so the file must already hold the ranges in the descending-by-Start
                // order PageHeap relies on.
                heap.SetRangeList(LoadPageRanges(reader));
                return;

            // I don't think these are used.
            case "RangesArray":
            case "First":
                // RangesArray and First are computed in PageHeap from the ranges themselves, so
                // rebuilding from Ranges alone loses nothing.
                DiscardNextValue(reader);
                return;
            default:
                DiscardNextValue(reader);
                return;
            }

        }

        /// <summary>
        /// Entered on the group's StartObject and returns on its matching EndObject; it recurses
        /// for every child group, so the depth follows the JSON.
        /// </summary>
        public static Group LoadGroup(JsonReader reader) {

            var group = new Group();

            reader.Read();
            while (reader.TokenType != JsonToken.EndObject) {
                LoadGroupProperty(reader, group, (string) reader.Value);
                reader.Read();
            }

            return group;
        }


        static void LoadGroupProperty(JsonReader reader, Group group, string prop) {
            switch (prop) {
            case "ChildGroups":
                // A null value leaves ChildGroups untouched. Otherwise each member name becomes a
                // key whose value is loaded as a nested Group; after LoadGroup returns on the
                // child's EndObject, the next Read lands on the following name or the closing
                // EndObject. Dictionary.Add throws on a repeated name.
                reader.Read();
                if (reader.TokenType == JsonToken.Null)
                    return;
                // These really should be dictionaries, not objects.
                var children = new System.Collections.Generic.Dictionary<string, Group>();

                reader.Read();
                while (reader.TokenType != JsonToken.EndObject) {
                    string key = (string)reader.Value;
                    reader.Read();
                    children.Add(key, LoadGroup(reader));
                    reader.Read();
                }

                group.ChildGroups = children;
                return;

            case "Items":
                // Same walk as ChildGroups, but each member's value is read as a
                // MultiStoreItemInfo.
                reader.Read();
                if (reader.TokenType == JsonToken.Null)
                    return;
                // These really should be dictionaries, not objects.
                var items = new System.Collections.Generic.Dictionary<string, MultiStoreItemInfo>();

                reader.Read();
                while (reader.TokenType != JsonToken.EndObject) {
                    string key = (string)reader.Value;
                    reader.Read();
                    items.Add(key, LoadItemInfo(reader));
                    reader.Read();
                }

                group.Items = items;
                return;

            case "Name":
                // ReadAsString itself advances onto the value, so no separate Read is needed; a
                // JSON null gives a null Name.
                group.Name = reader.ReadAsString();
                return;

            case "IsEmpty":
                DiscardNextValue(reader);
                return;

            default:
                DiscardNextValue(reader);
                return;
            }
        }

        /// <summary>
        /// Entered on the item's StartObject and left on its EndObject, like the other object
        /// loaders.
        /// </summary>
        static MultiStoreItemInfo LoadItemInfo(JsonReader reader) {
            var itemInfo = new MultiStoreItemInfo();
            reader.Read();
            while (reader.TokenType != JsonToken.EndObject) {
                LoadItemInfoProperty(reader, itemInfo, (string)reader.Value);
                reader.Read();
            }

            return itemInfo;

        }

        static void LoadItemInfoProperty(JsonReader reader, MultiStoreItemInfo itemInfo, string prop) {
            switch (prop) {
            case "Crc32":
                // ReadAsInt32 steps onto the value and returns null for a JSON null, which
                // GetValueOrDefault turns into 0; in the default unchecked context the cast to
                // uint keeps the bit pattern, so a stored -1 becomes 4294967295.
                itemInfo.Crc32 = (uint)reader.ReadAsInt32().GetValueOrDefault();
                return;
            case "Id":
                itemInfo.Id = reader.ReadAsInt32().GetValueOrDefault();
                return;
            case "Length":
                itemInfo.Length = reader.ReadAsInt32().GetValueOrDefault();
                return;
            case "LastWriteTime":
                // A null time becomes default(DateTime).
                itemInfo.LastWriteTime = reader.ReadAsDateTime().GetValueOrDefault();
                return;
            case "Key":
                reader.Read();
                // The preceding Read moved onto the key's StartObject, where LoadMultiStoreKey
                // begins.
                itemInfo.Key = LoadMultiStoreKey(reader);
                return;

            case "PageRanges":
                // LoadPageRanges is entered on the property name itself, unlike Root or Key,
                // because it does its own first Read onto the array.
                itemInfo.PageRanges = LoadPageRanges(reader).ToArray();
                return;

            case "StartPage":
                // StartPage stays nullable, so a null value remains null instead of becoming page
                // 0.
                itemInfo.StartPage = reader.ReadAsInt32();
                return;
      
            case "PackageId":
            case "IsSubPackage":
            case "SubPackageId":
            case "IsPackageMetadata":
            case "IsPackageDependency":
            case "IsDesignDocument":
            case "IsFileMetadata":
            case "IsEmpty":
                // A single Read steps onto the flag's value and drops it; this consumes only a
                // scalar, unlike DiscardNextValue, which would also skip a nested object or array.
                reader.Read();
                return;

            default:
                DiscardNextValue(reader);
                return;
            }

        }

        /// <summary>
        /// Entered on the property name; the first Read moves onto the array's start, the second
        /// onto the first entry or the EndArray.
        /// </summary>
        static System.Collections.Generic.List<Quaratia.Core.Utils.Range> LoadPageRanges(JsonReader reader) {
            var ranges = new System.Collections.Generic.List<Quaratia.Core.Utils.Range>();
            reader.Read(); // Property name (Start, Length)
            reader.Read();
            // An empty array ends the loop at once and gives an empty list. For each entry the two
            // ReadAsInt32 calls take its start and then its length, null becoming 0, and the two
            // Reads step past the entry's closing token onto the next entry or the EndArray.
            while (reader.TokenType !=JsonToken.EndArray) {
                ranges.Add(new Quaratia.Core.Utils.Range(reader.ReadAsInt32().GetValueOrDefault(), reader.ReadAsInt32().GetValueOrDefault()));
                reader.Read();
                reader.Read();
            }

            return ranges;
        }


        static MultiStoreKey LoadMultiStoreKey(JsonReader reader) {
            var key = new MultiStoreKey();
            reader.Read();
            while (reader.TokenType != JsonToken.EndObject) {
                // key is passed by ref so that setting Path in the helper changes this local even
                // if MultiStoreKey is a value type.
                LoadMultiStoreKeyProperty(reader, ref key, (string) reader.Value);
                reader.Read();
            }

            return key;

        }

        static void LoadMultiStoreKeyProperty(JsonReader reader, ref MultiStoreKey key, string prop) {
            switch (prop) {
            case "Path":
                System.Collections.Generic.List<string> p = new System.Collections.Generic.List<string>(5);

                // These two Reads move from the property name past StartArray onto the first
                // string, or straight onto EndArray for an empty path; each element's Value is
                // then cast to string and collected until the EndArray.
                reader.Read();
                reader.Read();
                while (reader.TokenType != JsonToken.EndArray) {
                    p.Add((string)reader.Value);
                    reader.Read();
                }

                key.Path = p.ToArray();
                return;
            }
        }
    }
}
