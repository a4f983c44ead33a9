/*
 * Pass-through text lookup: the one-argument GetText returns its input unchanged, and the other
 * just applies string.Format.
 */
namespace Quaratia.Core
{
    public static class Locale
    {
        public static string GetText(string text)
        {
            return text;
        }


        public static string GetText(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
