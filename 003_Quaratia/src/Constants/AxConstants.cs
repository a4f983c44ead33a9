using System;
using System.Reflection;
using Quaratia.MathLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Quaratia.Constants {
    public static class AxConstants { 
        public const string QUARATIA_ASSEMBLY_VERSION = "11.0.0.4137"; // Assembly version increased at least once per day

        public static AxVersion ToFileVersion(this AxVersion version) {
            //Watch out for having revision numbers on file versions, they cause teams to complain 
            //  that the projects are being saved every time, even when they aren't
            if (version.Revision == 0) return version;
            // Reassigning the parameter affects only this method's copy, so the caller's variable
            // keeps its original version.
            version = new AxVersion(version.Major, version.Minor, version.Build, 0);
            //AxVersion 8 has a special mapping for Dots
            if(version.Major == 8 && version.Minor == 1)
                return FILE_VERSION_8_0_5;
            return version;
        }

        public static readonly AxVersion FILE_VERSION_3_2 = new AxVersion(3, 2, 0, 0);
        public static readonly AxVersion FILE_VERSION_4_2 = new AxVersion(4, 2, 0, 0);
		public static readonly AxVersion FILE_VERSION_4_2_0_566 = new AxVersion(4, 2, 0, 566);
        public static readonly AxVersion FILE_VERSION_4_3 = new AxVersion(4, 3, 0, 0);
        public static readonly AxVersion FILE_VERSION_4_4 = new AxVersion(4, 4, 0, 0);
        public static readonly AxVersion FILE_VERSION_4_4_0_706 = new AxVersion(4, 4, 0, 706);
        public static readonly AxVersion FILE_VERSION_4_5 = new AxVersion(4, 5, 0, 0);
        public static readonly AxVersion FILE_VERSION_4_6 = new AxVersion(4, 6, 0, 0);
        public static readonly AxVersion FILE_VERSION_4_7 = new AxVersion(4, 7, 0, 0);
        public static readonly AxVersion FILE_VERSION_4_8 = new AxVersion(4, 8, 0, 0);
        public static readonly AxVersion FILE_VERSION_5_2 = new AxVersion(5,2,0,0);
        public static readonly AxVersion FILE_VERSION_5_5 = new AxVersion(5,5,0,0);
        public static readonly AxVersion FILE_VERSION_6_0 = new AxVersion(6,0,0,0);
        public static readonly AxVersion FILE_VERSION_6_0_1 = new AxVersion(6,0,1,0);
        public static readonly AxVersion FILE_VERSION_6_0_2 = new AxVersion(6,0,2,0);
        public static readonly AxVersion FILE_VERSION_6_0_3 = new AxVersion(6,0,3,0);
        public static readonly AxVersion FILE_VERSION_6_5 = new AxVersion(6,5,0,0);
        public static readonly AxVersion FILE_VERSION_6_5_1 = new AxVersion(6,5,1,0);
        public static readonly AxVersion FILE_VERSION_6_5_2 = new AxVersion(6,5,2,0);
        public static readonly AxVersion FILE_VERSION_7_0 = new AxVersion(7, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_7_0_1 = new AxVersion(7, 0, 1, 0);
        public static readonly AxVersion FILE_VERSION_7_0_2 = new AxVersion(7, 0, 2, 0);
        public static readonly AxVersion FILE_VERSION_7_0_3 = new AxVersion(7, 0, 3, 0);
        public static readonly AxVersion FILE_VERSION_7_0_3_NEXT = new AxVersion(50, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_8_0 = new AxVersion(8, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_8_0_1 = new AxVersion(8, 0, 1, 0);
        public static readonly AxVersion FILE_VERSION_8_0_2 = new AxVersion(8, 0, 2, 0);
        public static readonly AxVersion FILE_VERSION_8_0_3 = new AxVersion(8, 0, 3, 0);
        public static readonly AxVersion FILE_VERSION_8_0_4 = new AxVersion(8, 0, 4, 0);
        public static readonly AxVersion FILE_VERSION_8_0_5 = new AxVersion(8, 0, 5, 0);
        /// <summary>
        /// Unlike the FILE_VERSION entries around it, this one keeps a nonzero revision.
        /// </summary>
        public static readonly AxVersion ASSEMBLY_VERSION_8_0_5 = new AxVersion(8, 0, 0, 3289);
        public static readonly AxVersion FILE_VERSION_8_0_NEXT = new AxVersion(50, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_9_0 = new AxVersion(9, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_9_0_1 = new AxVersion(9, 0, 1, 0);
        public static readonly AxVersion FILE_VERSION_9_0_NEXT = new AxVersion(50, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_10_0 = new AxVersion(10, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_10_0_1 = new AxVersion(10, 0, 1, 0);
        public static readonly AxVersion FILE_VERSION_10_0_2 = new AxVersion(10, 0, 2, 0);
        public static readonly AxVersion FILE_VERSION_10_0_3 = new AxVersion(10, 0, 3, 0);
        public static readonly AxVersion FILE_VERSION_10_0_4 = new AxVersion(10, 0, 4, 0);
        // Do not continue adding versions here, add them in the 11+ block after this one
        public const char CSV_COLUMN_SEPARATOR = ',';
        public const char CSV_ROW_SEPARATOR = '\n';

        /// <summary>
        /// Millisecond counts of 3,600,000 per hour and 60,000 per minute, both well inside int
        /// range.
        /// </summary>
        public const int  HOUR_MS = 1000 * 60 * 60;
        public const int   MIN_MS = 1000 * 60;

        /// <summary>
        /// KB is a long literal, so MB and GB are computed in long arithmetic, giving 1,048,576 and
        /// 1,073,741,824.
        /// </summary>
        public const long KB = 1024L;
        public const long   MB = 1024 * KB;
        public const long   GB = 1024 * MB;

        public const string COPYRIGHT_YEAR = "2022";
        /// <summary>
        /// The current year, capped at a fixed upper bound. It is evaluated once during type
        /// initialization, so a process that keeps running past a change of year keeps the earlier
        /// value.
        /// </summary>
        public static readonly string COPYRIGHT_YEAR_DYNAMIC = MathAdditions.Min(DateTime.Today.Year, 2035).ToString();

        public const string QUARATIA_ASSEMBLY_COPYRIGHT = "Copyright © " + COPYRIGHT_YEAR + " Quaratia Software Solutions, Inc.";
        public const string QUARATIA_ASSEMBLY_COMPANY = "Quaratia Software Solutions, Inc.";
        public const string CODE_REVISION = null; //don't change it for major versions
		/// <summary>
		/// Read once from the assembly that contains this class, which GetExecutingAssembly
		/// returns, not from the application's entry assembly, then converted with ToAxVersion.
		/// </summary>
		public static readonly AxVersion ASSEMBLY_VERSION = Assembly.GetExecutingAssembly().GetName().Version.ToAxVersion();
		public static readonly Guid MSI_UPGRADE_CODE =  Guid.Parse("6ddcb9fe-7b48-4f6d-bf24-e85cf93df765");
		// Keep these in a separate block, because I keep doing a copy-paste and overwrite
		// Please add in the next block to be safe
		public static AxVersion CurrentFileVersion => FILE_VERSION_11_0;
        /// <summary>
        /// NextFileVersion, like CurrentFileVersion above it, is a property, so it reads
        /// FILE_VERSION_12_0 when called even though that field is declared below it.
        /// </summary>
        public static AxVersion NextFileVersion => FILE_VERSION_12_0;
        /// <summary>
        /// These must stay above VERSION_HEADER: static field initializers run from top to bottom,
        /// so moving them below it would make the header read them before they are assigned.
        /// </summary>
        public static readonly AxVersion FILE_VERSION_11_0 = new AxVersion(11, 0, 0, 0);
        public static readonly AxVersion FILE_VERSION_12_0 = new AxVersion(12, 0, 0, 0);
        public static readonly AxVersion ASSEMBLY_VERSION_8 = new AxVersion(8, 1, 0, 3350);
		/// <summary>
		/// Builds a new AxVersion on every get from the four components of ASSEMBLY_VERSION.
		/// </summary>
		public static AxVersion DISPLAY_ASSEMBLY_VERSION
		{
			get
			{
				var assemblyVersion = ASSEMBLY_VERSION;
				return new AxVersion(assemblyVersion.Major, assemblyVersion.Minor, 
					assemblyVersion.Build, assemblyVersion.Revision);
			}
		}

        public static readonly AxVersion MULTI_STORE_VERSION_6_5 = new AxVersion(0, 0, 3, 0); //buildNum = version # + revision #
        public static AxVersion CurrentMultiStoreVersion => MULTI_STORE_VERSION_6_5;

        public static AxVersion FileVersion8 => FILE_VERSION_8_0_5;
        public static readonly string VERSION_HEADER = string.Format(
@"<BreakingChanges>
    <Change Fail='True' UseMessage='False' Beta='true'>
        <Version>{1}.0.0.0</Version>
        <Message>This file was created with Quaratia RP {1}.{2}, and cannot be opened in earlier versions.

If you are using the Quaratia RP {1}.{2} Beta, please update to the latest beta version.

Please visit www.quaratia.example to upgrade to the latest version of Quaratia RP.</Message>
        <TeamMessage>This team project has been upgraded to a newer version of Quaratia RP.
To use this team project, you need to upgrade to version {1}.{2} or above.

If you are using the Quaratia RP {1}.{2} Beta, please update to the latest beta version.

Please visit www.quaratia.example to upgrade to the latest version of Quaratia RP.</TeamMessage>
    </Change>
</BreakingChanges>
", CurrentFileVersion, CurrentFileVersion.Major, CurrentFileVersion.Minor);

        public const string VERSION_FILE_EXTENSION = ".version";
        public const int BLANK_RPPKG_MAXSIZE = 1024;

        /// <summary>
        /// Because this property reads SERVER_VERSION_TEAM_10_0 only when called, declaring the
        /// field below it works, unlike the field initializers above.
        /// </summary>
        public static AxVersion MinTeamOnpremVersion => SERVER_VERSION_TEAM_10_0;
        public static readonly AxVersion SERVER_VERSION_TEAM_10_0 = new AxVersion(2, 0, 0, 400);

        public static AxVersion MinTeamOnpremVersionFor8 => SERVER_VERSION_TEAM_8;
        public static readonly AxVersion SERVER_VERSION_TEAM_8 = new AxVersion(2, 0, 0, 410);
        /// <summary>
        /// Same layout as VERSION_HEADER, but with Beta='false' and the Version element filled from
        /// FileVersion8's ToString form. FileVersion8 resolves to FILE_VERSION_8_0_5, which is
        /// assigned earlier in the class, so the messages cite 8.0.
        /// </summary>
        public static readonly string VERSION_HEADER_8 = string.Format(
@"<BreakingChanges>
    <Change Fail='True' UseMessage='False' Beta='false'>
        <Version>{0}</Version>
        <Message>This file was created with Quaratia RP {1}.{2}, and cannot be opened in earlier versions.

If you are using the Quaratia RP {1}.{2} Beta, please update to the latest beta version.

Please visit www.quaratia.example to upgrade to the latest version of Quaratia RP.</Message>
        <TeamMessage>This team project has been upgraded to a newer version of Quaratia RP.
To use this team project, you need to upgrade to version {1}.{2} or above.

If you are using the Quaratia RP {1}.{2} Beta, please update to the latest beta version.

Please visit www.quaratia.example to upgrade to the latest version of Quaratia RP.</TeamMessage>
    </Change>
</BreakingChanges>
", FileVersion8, FileVersion8.Major, FileVersion8.Minor); 
    }
}
