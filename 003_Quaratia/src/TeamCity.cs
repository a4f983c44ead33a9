/*
 * Writes TeamCity service messages to standard output and marks native kdebug signposts around
 * tests. Console output is gated on IanDebug.TeamCityTest and signposts on
 * IanDebug.EnableSignPost. Suite and test calls share static state, namely a stack of open suite
 * names, the name of the running test and per-suite timing lists, so they are meant to run
 * serially, with Test inside an open suite. Free text is escaped by TcString before it goes into a
 * message, and QuitTesting closes any open test and suites before killing the process.
 */
using Quaratia.Diagnostics;
using Quaratia.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Quaratia
{
    //TeamCity writes service messages on build / test status to the console
    public static class TeamCity
    {
        public const string SystemLibrary = "/usr/lib/libSystem.dylib";

        /// <summary>
        /// Start and end signposts are matched by code and color, which is why SignPostStart and
        /// SignPostEnd derive both the same way from the post name.
        /// </summary>
        [DllImport(SystemLibrary, EntryPoint = "kdebug_signpost_start")]
        public static extern int kdebug_signpost_start(uint code, ulong arg1, ulong arg2, ulong arg3, SignPostColor signPostColor);

        [DllImport(SystemLibrary, EntryPoint = "kdebug_signpost_end")]
        public static extern int kdebug_signpost_end(uint code, ulong arg1, ulong arg2, ulong arg3, SignPostColor signPostColor);

        [DllImport(SystemLibrary, EntryPoint = "kdebug_signpost")]
        public static extern void kdebug_signpost(uint code, UIntPtr arg1 = new UIntPtr(), UIntPtr arg2 = new UIntPtr(),
            UIntPtr arg3 = new UIntPtr(), UIntPtr arg4 = new UIntPtr());

        /// <summary>
        /// Folds the name's hash into 0..16382 (modulo 0x3fff), with null giving 0, and for
        /// NameBased picks a color as code % 5; a code of 12 gives 12 % 5 = 2, Purple. Within one
        /// process the same name yields the same pair.
        /// </summary>
        private static(ushort Code, SignPostColor Color) GetCodeAndColor(string postName, SignPostColor color)
        {
            uint code = postName == null ? 0 : (uint)postName.GetHashCode() % 0x3fff;
            color = color == SignPostColor.NameBased ? (SignPostColor)(code % 5) : color;
            return ((ushort)code, color);
        }

        public static void SignPostStart(string postName, SignPostColor signPostColor = SignPostColor.NameBased)
        {
            if(IanDebug.EnableSignPost == false) return;
            
            var lookup = GetCodeAndColor(postName, signPostColor);

            kdebug_signpost_start(lookup.Code, 0, 0, 0, lookup.Color);
        }

        public static void SignPostEnd(string postName, SignPostColor signPostColor = SignPostColor.NameBased)
        {
            if(IanDebug.EnableSignPost == false) return;

            var lookup = GetCodeAndColor(postName, signPostColor);

            kdebug_signpost_end(lookup.Code, 0, 0, 0, lookup.Color);
        }
        
        /// <summary>
        /// Names of open suites, most recent on top; Test reads the top to know where to record
        /// timings, and Stack.Peek throws InvalidOperationException when no suite is open.
        /// </summary>
        private static readonly Stack<string> TEST_SUITES = new Stack<string>();
        
        public enum SignPostColor
        {
            /// <summary>
            /// NameBased is -1 so it never matches a real color; Blue through Red take 0 to 4,
            /// matching code % 5.
            /// </summary>
            NameBased = -1,
            Blue,
            Green,
            Purple,
            Orange,
            Red
        }


        /// <summary>
        /// Formats a local time as yyyy-MM-ddTHH:mm:ss.fff followed by a whole-hour offset padded
        /// to four characters after the sign; an offset of -3 hours becomes -03 and then -0300, and
        /// zero becomes +0000.
        /// </summary>
        private static string GetRFC822Date(DateTime date)
        {
            int offset = TimeZone.CurrentTimeZone.GetUtcOffset(date).Hours;
            string timeZone = "+" + offset.ToString().PadLeft(2, '0');

            if (offset < 0)
            {
                timeZone = "-" + (offset*-1).ToString().PadLeft(2, '0'); 
            }

            return date.ToString("yyyy-MM-dd'T'HH:mm:ss.fff" + timeZone.PadRight(5, '0'));
        }

        private static string GetTimestamp()
        {
            var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz");
            return $"timestamp='{timestamp}'";
        }
        private static void ConsoleOut(string format, params object[] args)
        {
            if (!IanDebug.TeamCityTest)
                return;

            format = String.Format(format, args);
            var teamCityFormat = "##teamcity[{1} timestamp='{0}']";
            // The already formatted body is passed as an argument rather than as a format, so
            // braces inside it are not parsed a second time.
            Console.Out.WriteLine(teamCityFormat, GetRFC822Date(DateTime.Now), format);
        }

        private static void ConsoleOutNoTimestamp(string format, params object[] args)
        {
            if (!IanDebug.TeamCityTest)
                return;

            format = String.Format(format, args);
            const string teamCityFormat = "##teamcity[{0}]";
            Console.Out.WriteLine(teamCityFormat, format);
        }

        /// <summary>
        /// Escapes text for a service message attribute by putting a bar before |, ', [ and ], and
        /// turning newline and carriage return into |n and |r. Bars are doubled before the other
        /// replacements so the bars those add are not doubled too: otherwise ' would end up as ||'
        /// instead of |'.
        /// </summary>
        private static string TcString(string message)
        {
            message = message.Replace("|", "||");  //This one first!
            message = message.Replace("'", "|'");
            message = message.Replace("[", "|[");
            message = message.Replace("]", "|]");
            message = message.Replace("\n", "|n");
            message = message.Replace("\r", "|r");
            return message;
        }

        public static void Message(string format, params object[] args) 
        {
            // The caller's format is applied and escaped first, then passed as a single argument
            // into the message template.
            var message = TcString(String.Format(format, args));
            ConsoleOut("message text='{0}' errorDetails='' status='NORMAL'", message);
        }

        public static void MessageWarning(string format, params object[] args)
        {
            var message = TcString(String.Format(format, args));
            ConsoleOut("message text='{0}' errorDetails='' status='WARNING'", message);
        }

        //Note: The Suite API will only work serially, no parallel block suite in unit test run

        public static void TestSuiteStarted(string suiteName) 
        {
            TEST_SUITES.Push(suiteName);
            // Starting a suite name again discards the timing list it had before.
            if(_Times.ContainsKey(suiteName))
                _Times.Remove(suiteName);

            _Times[suiteName] = new List<(string TestName, double ElapsedMs)>();
            
            ConsoleOut("testSuiteStarted name='{0}'", suiteName); 
        }
        public static void TestSuiteFinished(string suiteName) 
        {
            // Pops one suite whatever its name; a mismatch is only reported as a message, and an
            // empty stack still emits testSuiteFinished.
            if(TEST_SUITES.Any())
            {
                var popName = TEST_SUITES.Pop();
                if(popName != suiteName)
                    Message("TestSuite bad pop suiteName: {0}, popName: {1}", suiteName, popName);
            }

            ConsoleOut("testSuiteFinished name='{0}'", suiteName); 
        }

        private static string _CurrentTest = null;
        public static void TestStarted(string testName) 
        { 
            _CurrentTest = testName;
            // Standard output is not captured into the test's report.
            ConsoleOut("testStarted name='{0}' captureStandardOutput='{1}'", testName, "false");
        }

        private static void ClearCurrentTest(string testName)
        {
            // A mismatched name is reported, but the current test is cleared anyway.
            if(_CurrentTest != testName)
                Message("Test bad _CurrentTest testName: {0}, _CurrentTest: {1}", testName, _CurrentTest);

            _CurrentTest = null;
        }

        public static void TestFinished(string testName, long durationMs = -1)
        { 
            ClearCurrentTest(testName);
            
            // Only a positive duration is written, so the default -1 and a 0 ms run both omit the
            // duration attribute.
            if(durationMs > 0)
                ConsoleOut("testFinished name='{0}' duration='{1}'", testName, durationMs);
            else
                ConsoleOut("testFinished name='{0}'", testName); 
        }

        public static void TestFailed(string testName, string message, Exception e) 
        {
            ConsoleOut("testFailed name='{0}' message='{1}' details='{2}'", testName, TcString(message), TcString(e.GetFullExceptionString()));
        }
        
        public static void TestSuite(string suiteName, Action action)
        {
            // The finally block emits testSuiteFinished and pops the stack even when the action
            // throws, keeping TEST_SUITES balanced.
            try
            {
                TestSuiteStarted(suiteName);
                action.Invoke();
            }
            finally
            {
                TestSuiteFinished(suiteName);
            }
        }
        
        /// <summary>
        /// For each suite, the name and elapsed milliseconds of each test that completed without an
        /// exception, in run order.
        /// </summary>
        static Dictionary<string, List<(string TestName, double ElapsedMs)>> _Times = new Dictionary<string, List<(string TestName, double ElapsedMs)>>();
        /// <summary>
        /// Reports the start and the signpost before starting the timer, so their cost is not
        /// timed. On an exception it reports testFailed and rethrows; finally always ends the
        /// signpost and reports testFinished, adding the duration and a timing record only on
        /// success. The record goes to the top of TEST_SUITES, so a successful Test needs an open
        /// suite.
        /// </summary>
        public static void Test(string testName, Action action) {
            var timer = new Stopwatch();
            var failed = false;
            try 
            {
                TestStarted(testName);
                SignPostStart(testName, SignPostColor.NameBased);

                timer.Start();
                action.Invoke();
                timer.Stop();
            } 
            catch (Exception e) 
            {
                failed = true;
                TestFailed(testName, e.Message, e);
                throw;
            }
            finally
            {
                SignPostEnd(testName, SignPostColor.NameBased);

                if(failed)
                    TestFinished(testName, -1);
                else 
                {
                    TestFinished(testName, timer.ElapsedMilliseconds);
                    // The message carries whole milliseconds, while the stored timing keeps the
                    // fractional TotalMilliseconds.
                    _Times[TEST_SUITES.Peek()].Add((testName, timer.Elapsed.TotalMilliseconds));
                }
            }
        }

        public static void BuildStatitics(string key, string intOrFloat) 
        { 
            // Written without a timestamp; the value is passed as text, such as "42" or "1.5".
            ConsoleOutNoTimestamp("buildStatisticValue key='{0}' value='{1}'", key, intOrFloat);
        }

        public static void BuildProblem(string description)
        {
            ConsoleOutNoTimestamp("buildProblem description='{0}'", TcString(description));
        }

        public static void BlockOpened(string blockName) 
        {
            ConsoleOutNoTimestamp("blockOpened name='{0}'", TcString(blockName));
        }

        public static void BlockEnded(string blockName)
        {
            ConsoleOutNoTimestamp("blockClosed name='{0}'", TcString(blockName));
        }

        public static void Block(string blockName, Action action)
        {
            // The finally block always emits blockClosed, even when the action throws.
            try
            {
                BlockOpened(blockName);
                action.Invoke();
            }
            finally
            {
                BlockEnded(blockName);
            }
        }

        /// <summary>
        /// Does nothing unless TeamCity output is enabled. A test still open is marked failed with
        /// ex, or with a placeholder exception if ex is null; with no open test, ex or else
        /// errorMessage becomes a warning. Every open suite is then finished from the top, and the
        /// process is killed, so an enabled call does not return.
        /// </summary>
        public static void QuitTesting(Exception ex = null, string errorMessage = null)
        {
            if (IanDebug.TeamCityTest)
            {
                if (_CurrentTest != null)
                {
                    Message("Lingering Test {0}", _CurrentTest);
                    if (ex != null)
                        TestFailed(_CurrentTest, ex.Message, ex);
                    else
                        TestFailed(_CurrentTest, "Bad Test State: Unknown exception.", new Exception("Bad Test State: Unknown exception."));
                }
                else if (ex != null)
                    MessageWarning("{0}", ex.GetFullExceptionString()); //can't have a test failed if there's no current test, so Message it
                else if (errorMessage != null)
                    MessageWarning("{0}", errorMessage);

                if (TEST_SUITES.Any())
                {
                    Message("Popping Test Suites");
                    // Peeking the name before calling TestSuiteFinished makes every pop match, and
                    // each call removes one entry, so the loop ends.
                    while (TEST_SUITES.Any())
                        TestSuiteFinished(TEST_SUITES.Peek());
                }

                Process.GetCurrentProcess().Kill(); //yeh we kinda wanna get out of here and we might not rightthis moment
            }
        }
    }
}
