/*
 * IsBen and Post are get-only and set false once by the static constructor, so both print methods
 * return without doing anything.
 */
namespace Quaratia.Diagnostics
{
	public static class BenDebug
	{
		static BenDebug()
		{
			IsBen = false;
			Post = false;
		}

		public static bool IsBen { get; }

		public static bool Post { get; }

		public static void Print(string format, params object[] args)
		{
			if (!IsBen) return;
		}

		public static void PrintPost(string format, params object[] args)
		{
			if ((!IsBen) || !Post) return;
		}
	}
}
