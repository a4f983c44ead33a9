using System;
using Quaratia.Core.Utils;
using Range = Quaratia.Core.Utils.Range;

namespace Quaratia.IO
{
	public class MultiStoreItemInfo
	{
		/// <summary>
		/// -1 marks an item that has not yet been given an id or a length.
		/// </summary>
		public MultiStoreItemInfo()
		{
			Id = -1;
			Length = -1;
		}

		public MultiStoreKey Key { get; set; }

		public long Id { get; set; }

		public DateTime LastWriteTime { get; set; }

		public Range[] PageRanges { get; set; }

		/// <summary>
		/// If changing the ranges, use this method.
		/// </summary>
		/// <param name="ranges"></param>
		public void SetOrderedPageRanges(Range[] ranges)
		{
			PageRanges = ranges;
		}

		/// <summary>
		/// If the store used in encrypting, this will not be null. Even if encrypted with empty key
		/// </summary>
		public long? StartPage { get; set; }

		public long Length { get; set; }

		public uint Crc32 { get; internal set; }

		public bool IsPackageBundle => Key.IsPackageBundle();
		public bool IsRootPackage => Key.IsRootPackagePart();
		public bool IsSubPackage => Key.IsSubPackagePart();
		public bool IsPackageMetadata => Key.IsPackageMetadata();
		public bool IsPackageDependency => Key.IsPackageDependency();
		public bool IsDesignDocument => Key.IsDesignDocument();
		/// <summary>
		/// Covers the file-level documents: design document, settings, version and team files.
		/// </summary>
		public bool IsFileMetadata => Key.IsDesignDocument() || Key.IsDocumentSettings() || Key.IsVersionFile() || Key.IsTeamFile();
		public bool IsDocSettings => Key.IsDocumentSettings();

		public Guid PackageId => Key.PackageId();
		public Guid SubPackageId => Key.SubPackageId();
	}
}
