/*
 * Builds a multi-section text report of an exception. The outer exception contributes its message,
 * type, source and stack trace. Each exception down the InnerException chain then gets a numbered
 * begin/end block. Unless that inner exception's ToString contains "Trace:" followed by a newline
 * and "unknown:", the report also adds the full ToString and the outer stack trace. An
 * AggregateException goes instead to a private overload that reports every item of InnerExceptions
 * through the public method, so nested aggregates and each item's own chain are expanded
 * recursively. GetExceptionWithStackTrace wraps an exception under a message built from a captured
 * trace.
 */
using Quaratia.IO;
using System;
using System.Diagnostics;
using System.Text;


namespace Quaratia.Diagnostics
{
    public static class ExceptionFunctions
    {
        /// <summary>
        /// Get a full exception message from innerexceptions.
        /// </summary>
        public static string GetFullExceptionString(this Exception ex)
        {
            if (ex is AggregateException aggException)
            {
                // aggException has the static type AggregateException, so overload resolution
                // picks the private overload rather than recursing into this method.
                return aggException.GetFullExceptionString();
            }

            var error = new StringBuilder();
            error.AppendException(ex);

            var innerException = ex.InnerException;
            // Numbering starts at 0, so the first inner block is headed "Inner Exception: 0".
            var innerExceptionCount = 0;

            while (innerException != null)
            {
                error.AppendLine();
                error.AppendLine("========== Beg Inner Exception: " + innerExceptionCount + " ==========");
                error.AppendException(innerException);
                error.AppendLine("========== End Inner Exception: " + innerExceptionCount + " ==========");
                // If ToString fails, only the wrapped block is skipped; the count and the walk
                // down the chain still continue.
                try
                {
                    string innersMessage = innerException.ToString();
                    if (!innersMessage.Contains("Trace:" + Environment.NewLine + "unknown:"))
                    {
                        // if it is not an inner inner excepton, then include what gets lost by using this method...
                        error.AppendLine();
                        error.AppendLine("========== Beg Wrapped Inner Exception " + innerExceptionCount + " ==========");
                        error.AppendLine(innersMessage);
                        error.AppendLine();
                        // This is the outer exception's stack trace, repeated in each wrapped
                        // block.
                        error.AppendLine(ex.StackTrace);
                        error.AppendLine("========== End Wrapped Inner Exception " + innerExceptionCount + " ==========");
                    }
                }
                catch (Exception)
                {
                    // ignore it if we cant do this
                }
                innerExceptionCount++;

                innerException = innerException.InnerException;
            }

            return error.ToString();
        }


        private static string GetFullExceptionString(this AggregateException ex)
        {
            var error = new StringBuilder();
            error.AppendException(ex);

            var innerExceptionCount = 0;

            // Only InnerExceptions is walked here. Each item's own InnerException chain is
            // reported by the recursive call.
            foreach (var exception in ex.InnerExceptions)
            {
                error.AppendLine();
                error.AppendLine("========== Beg Aggregated Inner Exception: " + innerExceptionCount + " ==========");
                error.Append(exception.GetFullExceptionString());
                error.AppendLine("========== End Aggregated Inner Exception: " + innerExceptionCount + " ==========");
                innerExceptionCount++;
            }

            return error.ToString();
        }

        private static void AppendException(this StringBuilder error, Exception ex)
        {
            error.AppendLine("Message: " + ex.Message);
            error.AppendLine("Type: " + ex.GetType());
            error.AppendLine("Source: " + ex.Source);
            error.AppendLine();
            // An exception that was never thrown has a null StackTrace, and AppendLine then writes
            // only a line break.
            error.AppendLine(ex.StackTrace);
        }

        public static Exception GetExceptionWithStackTrace(this Exception e, StackTrace trace)
        {
            // The trace text becomes the new exception's Message, and e becomes its
            // InnerException.
            return new Exception(Logging.GetStackTraceString(trace), e);
        }

        public static void CheckNull(object value, string name)
        {
            if (value == null)
            {
                // The message names the value, for example "options is null".
                throw new NullReferenceException(name + " is null");
            }
        }
    }
}
