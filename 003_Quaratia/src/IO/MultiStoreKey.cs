/*
 * Identifies a stored part by its path segments, with equality and hashing over the segments so
 * keys can serve in dictionaries and sets. Keys convert to and from a separator-joined string, and
 * string arrays convert to keys implicitly.
 */
using System;

namespace Quaratia.IO
{
    public struct MultiStoreKey
	{
		#region Properties

		private string[] _Path;

		public string[] Path
		{
            get
            {
                return _Path;
            }
            // The constructor does not check for null, and a default struct has a null Path.
            set
            {
                _Path = value;
                if (value == null)
                    throw new Exception("value should not be null.");
            }
		}

		#endregion

		#region Constructor

		public MultiStoreKey(string[] path)
		{
            _Path = path;
		}

		#endregion

		#region Equals

		public override bool Equals(object other) //If not implemented, HashSet calls ReferenceEquals.
		{
            // A raw string array compares equal when its segments match.
            if (other is string[])
                return Equals(new MultiStoreKey((string[])other));
            return other is MultiStoreKey key && Equals(key);
		}

		public bool Equals(MultiStoreKey other)
		{
			// Segments are compared with string !=, which is ordinal and case-sensitive.
			if (other.Path.Length != Path.Length)
				return false;
            for (int i = 0; i < Path.Length; i++)
			{
                if (Path[i] != other.Path[i]) 
					return false;
			}
			return true;
		}

		#endregion

		#region GetHashCode

		public override int GetHashCode()
		{
			// Needs at least one segment, since Path[0] is read; for ["a","b"] the hash is ("a"
			// hash * 397) XOR "b" hash.
			int hash = Path[0].GetHashCode();
            for (int i = 1; i < Path.Length; i++)
                hash = (hash * 397) ^ Path[i].GetHashCode();
			return hash;
		}

		#endregion

		#region ToString

		public string ToString(char separator)
		{
			return StringAdditions.Join(Path, separator);
		}

		public override string ToString()
		{
			return ToString('/');
		}

		#endregion

		#region FromString

		public static MultiStoreKey FromString(string val, char separator = '/')
		{
			// "Packages/x/package" gives three segments; an empty string gives one empty segment.
			return new MultiStoreKey(val.Split(separator));
		}

		#endregion

		#region Operators

		public static implicit operator MultiStoreKey(string[] path)
		{
			return new MultiStoreKey(path);
		}

		#endregion
	}
}
