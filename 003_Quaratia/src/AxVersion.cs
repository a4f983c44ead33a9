/*
 * Represents an immutable four-part version number, compared field by field from Major down to
 * Revision. It is built from numbers, from System.Version, from a version string or from a file
 * name, and components that System.Version leaves absent become 0. The digit constants name a
 * position counted from the right end. ToString(int) and DifferingDigit both use them, so a caller
 * can find which part changed and print the version only up to that part.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Quaratia {
    public static class VersionExtensions {
        public static AxVersion ToAxVersion(this Version version) {
            // System.Version reports an absent Minor, Build or Revision as -1, so Math.Max turns
            // each into 0; new Version(2, 1) becomes 2.1.0.0.
            return new AxVersion(version.Major, Math.Max(version.Minor, 0), Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }

    [DebuggerDisplay("{GetType().Name}: {ToString()}")]
    public class AxVersion : IComparable<AxVersion> {
        public const int MAJOR_DIGIT = 4;
        public const int MINOR_DIGIT = 3;
        public const int BUILD_DIGIT = 2;
        public const int REVISION_DIGIT = 1;

        public int Major { get; }
        public int Minor { get; }
        public int Build { get; }
        public int Revision { get; }

        public AxVersion(int major, int minor = 0, int build = 0, int revision = 0) {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        public AxVersion(string str) {
            Version version = new Version(str);
            Major = version.Major;
            Minor = Math.Max(version.Minor, 0);
            Build = Math.Max(version.Build, 0);
            Revision = Math.Max(version.Revision, 0);
        }

        /// <summary>
        /// Only the file name is parsed, and the part after its last dot is dropped as an
        /// extension, so "pkg/3.2.1.zip" gives 3.2.1.0.
        /// </summary>
        public static AxVersion FromPath(string path) {
            return new AxVersion(Path.GetFileNameWithoutExtension(path));
        }

        public override string ToString() {
            return $"{Major}.{Minor}.{Build}.{Revision}";
        }

        /// <summary>
        /// REVISION_DIGIT and any unknown value fall through to the full four-part form.
        /// </summary>
        public string ToString(int digits) {
            switch (digits) {
                case MAJOR_DIGIT:
                    return $"{Major}";

                case MINOR_DIGIT:
                    return $"{Major}.{Minor}";

                case BUILD_DIGIT:
                    return $"{Major}.{Minor}.{Build}";

                default:
                    return ToString();
            }
        }

        public string ToStringMinorIfNecessary() {
            return ToString(Minor > 0 ? MINOR_DIGIT : MAJOR_DIGIT);
        }

        public int DifferingDigit(AxVersion verion) {
            if (this.Major != verion.Major) { return MAJOR_DIGIT;}
            if (this.Minor != verion.Minor) { return MINOR_DIGIT;}
            if (this.Build != verion.Build) { return BUILD_DIGIT;}
            return this.Revision != verion.Revision ? REVISION_DIGIT : 0;
        }

        public static AxVersion Empty {
            get { return new AxVersion(0, 0, 0, 0); }
        }

        /* Operators */

        public static bool operator ==(AxVersion v1, AxVersion v2) {
            // Casting to object keeps this check from calling the operator again; two nulls are
            // equal.
            if ((object) v1 != null) return v1.Equals(v2);
            return (object) v2 == null;
        }

        public static bool operator !=(AxVersion v1, AxVersion v2) {
            return !(v1 == v2);
        }

        public static bool operator <(AxVersion v1, AxVersion v2) {
            if ((object) v1 == null) throw new ArgumentNullException(nameof(v1));
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(AxVersion v1, AxVersion v2) {
            if ((object) v1 == null) throw new ArgumentNullException(nameof(v1));
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >(AxVersion v1, AxVersion v2) {
            // The > and >= operators swap their operands, so a null right side surfaces as an
            // ArgumentNullException for v1.
            return v2 < v1;
        }

        public static bool operator >=(AxVersion v1, AxVersion v2) {
            return v2 <= v1;
        }

        /* Interfaces */

        #region Equality Members

        public bool Equals(AxVersion other) {
            if ((object) other == null) return false;
            return other.Major == Major && other.Minor == Minor && other.Build == Build && other.Revision == Revision;
        }

        public int CompareTo(AxVersion other) {
            if ((object) other == null) throw new ArgumentNullException(nameof(other));
            if (Major != other.Major) return Major - other.Major;
            if (Minor != other.Minor) return Minor - other.Minor;
            if (Build != other.Build) return Build - other.Build;
            return Revision - other.Revision;
        }

        public override bool Equals(object obj) {
            return Equals(obj as AxVersion);
        }

        public override int GetHashCode() {
            return Major & unchecked((int) 0xf0000000) |
                Minor & 0x000000ff |
                Build & 0x000ff000 |
                Revision & 0x00000fff;
        }

        #endregion Equality Members

        /// <summary>
        /// Returns whether or not this version is within 2 specified versions
        /// </summary>
        /// <param name="min">minimum version to check within</param>
        /// <param name="max">maximum version to check within</param>
        /// <param name="inclusive">whether or not the min and max bounds are included (inclusive)</param>
        public bool Between(AxVersion min, AxVersion max, bool inclusive = true) {
            return inclusive ?
                (this >= min && this <= max) :
                (this > min && this < max);
        }
    }
}
