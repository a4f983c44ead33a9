using System;
using System.Collections.Generic;
using System.IO;
using Quaratia.Linq;

namespace Quaratia.IO
{
	/// <summary>
	/// Path classification and rewriting for package parts; a package lives under a GUID folder,
	/// with "bundle", "package" and metadata names as the last segment.
	/// </summary>
	public static class MultiStoreExtensions
	{
		public static void CopyPart(this MultiStore sourceStore, MultiStoreKey sourceKey, MultiStore destStore,
			MultiStoreKey destKey)
		{
			// The source item is read first so the copy keeps the original LastWriteTime.
			MultiStoreItemInfo sourceItem = sourceStore.GetItem(sourceKey);
			using (Stream input = sourceStore.GetPart(sourceKey))
			using (Stream output = destStore.CreatePart(destKey, sourceItem.LastWriteTime))
				input.CopyTo(output);
		}

		public static void CopyPart(this MultiStore store, MultiStoreKey sourceKey, MultiStoreKey destKey)
		{
			store.CopyPart(sourceKey, store, destKey);
		}

		/// <summary>
		/// This method is used to figure out which part in the store is the package bundle (assuming it exists.)
		/// </summary>
		public static bool IsPackageBundle(this MultiStoreKey key)
		{
			// e.g., Packages/{pkgId}/bundle
			return key.Path != null && key.Path.Last() == "bundle";
		}

		/// <summary>
		/// Checks to see if the given path is the package bundle.
		/// </summary>
		/// <param name="path"></param>
		public static bool IsPackageBundle(this string[] path)
		{
			return new MultiStoreKey(path).IsPackageBundle();
		}

		/// <summary>
		/// Checks to see if the given part is the root page document for a package.
		/// </summary>
		public static bool IsRootPackagePart(this MultiStoreKey key)
		{
			// e.g., Packages/{pageid}/package
			if (key.Path == null || key.Path.Length < 2 ||
				key.Path.Last() != "package")
				return false;
			// A root package needs a GUID parent whose own parent is not a GUID; otherwise it is a
			// sub package. For example {guid}/package is root, but {guid}/{guid}/package is not.
			if(Guid.TryParse(key.Path[key.Path.Length -2], out var _) &&
				!(key.Path.Length >= 3 && Guid.TryParse(key.Path[key.Path.Length -3], out var _)))
				return true;
			return false;
		}

		/// <summary>
		/// Checks to see if the given part is a sub page document
		/// </summary>
		/// <param name="key"></param>
		public static bool IsSubPackagePart(this MultiStoreKey key)
		{
			// e.g., Packages/{pkgid}/{package}/package
			if (key.Path == null || key.Path.Length < 3 ||
				key.Path.Last() != "package")
				return false;

			// Both the grandparent and the parent must parse as GUIDs, as in
			// {pkgId}/{subId}/package.
			return (Guid.TryParse(key.Path[key.Path.Length - 3], out var _) &&
			        Guid.TryParse(key.Path[key.Path.Length - 2], out var _));
		}

		/// <summary>
		/// Checks to see if the given part is the root page document for a package.
		/// </summary>
		/// <param name="path"></param>
		public static bool IsRootPackagePart(this string[] path)
		{
			return new MultiStoreKey(path).IsRootPackagePart();
		}

		/// <summary>
		/// Checks to see if the given part is a sub page document
		/// </summary>
		/// <param name="path"></param>
		public static bool IsSubPackagePart(this string[] path)
		{
			return new MultiStoreKey(path).IsSubPackagePart();
		}

		public static bool IsPackageMetadata(this MultiStoreKey key)
		{
			// Only the last segment is checked, so any "widgetinfo" or "thumbnail" counts,
			// wherever it sits.
			return key.Path != null &&
			       (key.Path.Last() == "widgetinfo" ||
			        key.Path.Last() == "thumbnail");
		}

		public static bool IsPackageMetadata(this string[] path)
		{
			return new MultiStoreKey(path).IsPackageMetadata();
		}

		public static bool IsPackageDependency(this MultiStoreKey key)
		{
			return key.IsSubPackagePart() || key.IsPackageMetadata();
		}

		public static bool IsDesignDocument(this string[] path)
		{
			return new MultiStoreKey(path).IsDesignDocument();
		}

		public static bool IsDesignDocument(this MultiStoreKey key)
		{
			return key.Path != null && key.Path.Last() == "DesignDocument";
		}

		public static bool IsDocumentSettings(this string[] path)
		{
			return new MultiStoreKey(path).IsDocumentSettings();
		}

		public static bool IsDocumentSettings(this MultiStoreKey key)
		{
			return key.Path != null && key.Path.Last() == "DocumentSettings";
		}

		public static bool IsVersionFile(this string[] path)
		{
			return new MultiStoreKey(path).IsVersionFile();
		}

		public static bool IsVersionFile(this MultiStoreKey key)
		{
			// Compares the text after the last dot, so "a.version" and a bare "version" both
			// match.
			return key.Path != null && key.Path.Last().Split('.').Last() == "version";
		}

		public static bool IsTeamFile(this string[] path)
		{
			return new MultiStoreKey(path).IsTeamFile();
		}

		public static bool IsTeamFile(this MultiStoreKey key)
		{
			return key.Path != null && key.Path.Last() == "TeamMetadata";
		}

		public static Guid PackageId(this MultiStoreKey key)
		{
			return key.Path.PackageId();
		}

		public static Guid PackageId(this string[] path)
		{
			if (path == null || path.Length < 2)
				return Guid.Empty;
			// A sub package path's own GUID is the sub package; the owning package is the GUID one
			// level higher.
			if (path.IsSubPackagePart())
				return Guid.Parse(path[path.Length - 3]);
			// Returns Guid.Empty, not an exception, when the parent segment is not a GUID.
			return !Guid.TryParse(path[path.Length - 2], out var value) ? Guid.Empty : value;
		}

		public static MultiStoreKey ToBundleKey(this MultiStoreKey key)
		{
			return new MultiStoreKey(ToBundlePath(key.Path));
		}

		public static MultiStoreKey ToBundleKey(this string[] path)
		{
			return new MultiStoreKey(path.ToBundlePath());
		}

		/// <summary>
		/// Keeps segments up to and including the first GUID, then appends "bundle". For example
		/// ["Packages","{g}","x","package"] becomes ["Packages","{g}","bundle"]. Throws when no
		/// segment is a GUID.
		/// </summary>
		public static string[] ToBundlePath(this string[] partPath)
		{
			var newPath = new List<string>();
			foreach (var item in partPath)
			{
				newPath.Add(item);
				if (Guid.TryParse(item, out _))
				{
						newPath.Add("bundle");
						return newPath.ToArray();
				}
			}

			throw new Exception("The requested path cannot be formatted for a bundle");
		}

		public static string[] ToBundlePath(this Guid rootPackageId)
		{
			// Uses format "N" (32 hex digits, no dashes) so the segment matches the folder names.
			return new[] { rootPackageId.ToString("N") }.ToBundlePath();
		}

		public static string[] ToBundledPartPath(this string[] partPath)
		{
			var pkgId = partPath.PackageId();
			if (pkgId == Guid.Empty)
				throw new Exception("This is not a path to a package bundle item");
			// Finds the segment by its "N" form, so a path whose GUID is written with dashes gives
			// -1 here and the whole path is kept.
			var partStart = partPath.IndexOf(pkgId.ToString("N")) + 1;
			var newPath = new string[partPath.Length - partStart];
			// Copies everything after the package GUID. For example ["P","{g}","a","b"] gives
			// ["a","b"].
			new List<string>(partPath).GetRange(partStart, partPath.Length - partStart).CopyTo(newPath);
			return newPath;
		}

		public static MultiStoreKey ToBundledPartKey(this MultiStoreKey key)
		{
			return new MultiStoreKey(ToBundledPartPath(key.Path));
		}

		public static MultiStoreKey FromBundledPartKey(this MultiStoreKey bundleKey, Guid packageId)
		{
			return new MultiStoreKey(FromBundledPartPath(bundleKey.Path, packageId));
		}

		/// <summary>
		/// Inverse of ToBundledPartPath: prefixes the "N" package id. ["a","b"] becomes
		/// ["{id}","a","b"].
		/// </summary>
		public static string[] FromBundledPartPath(this string[] bundlePath, Guid packageId)
		{
			var path = new string[bundlePath.Length + 1];
			path[0] = packageId.ToString("N");
			bundlePath.CopyTo(path, 1);
			return path;
		}

		public static Guid SubPackageId(this MultiStoreKey key)
		{
			return key.IsSubPackagePart() ? Guid.Parse(key.Path[key.Path.Length - 2]) : Guid.Empty;
		}

		/// <summary>
		/// Returns all the items that are considered part of the package,
		/// including the pkg parts themselve and metadata, which are organized under a pkg directory
		/// The pkg can be represented as a guid value or as a directory path string
		/// </summary>
		public static List<MultiStoreItemInfo> GetItemsForPackage(this MultiStore store, Guid pkgId, string prefix = null)
		{
			return store.GetItemsForPackage(pkgId.ToString("N"), prefix);
		}

		public static List<MultiStoreItemInfo> GetItemsForPackage(this MultiStore store, string pkgId, string prefix = null)
		{
			// A non-null prefix must name an existing child group of Root, or the indexer throws.
			var parent = prefix == null ? store.Header.Root : store.Header.Root.ChildGroups[prefix];
			// A package stored as a single item rather than a folder is returned as a one-item
			// list; if it is neither, the Items indexer throws.
			return (!parent.ChildGroups.TryGetValue(pkgId, out var child))
				? new List<MultiStoreItemInfo> { parent.Items[pkgId] }
				: child.GetItems(true);
		}

		public static MultiStoreKey ToMultiStoreKey(this string[] path)
		{
			return new MultiStoreKey(path);
		}
	}
}
