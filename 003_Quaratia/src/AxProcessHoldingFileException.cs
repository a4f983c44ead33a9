/*
 * Builds the message for an exception that wraps an IOException and reports which processes hold a
 * file. A null process list marks a failed lookup. In that case the failure code picks which stage
 * is named, and the exit status is added. An empty list says that no process holds the file.
 * Otherwise every name is listed.
 */
using System;
using System.Collections.Generic;
using Quaratia.Linq;
using System.Security;
using System.IO;

namespace Quaratia
{
    public class AxProcessHoldingFileException : Exception
    {
        /// <summary>
        /// Failure codes for the lookup stages named in the messages; any other value gets the
        /// generic unknown-failure text.
        /// </summary>
        public const int START_FAIL = 1;
        public const int REGISTER_FAIL = 2;
        public const int GET_LIST_COUNT_FAIL = 3;
        public const int GET_LIST_FAIL = 4;

        public AxProcessHoldingFileException(IOException e, List<string> processNames, string filePath, int exitStatus, int failId) : base(GetMessage(processNames,filePath,exitStatus,failId),e){}

        private static string GetMessage(List<string> processNames, string filePath, int exitStatus, int failId) {
            if (processNames == null) {
                var exitMessage = $"\nexit status: {exitStatus}";
                switch(failId) {
                    case START_FAIL:
                        return $"Failed trying to start restart manager session for file '{filePath}'"+exitMessage;
                    case REGISTER_FAIL:
                        return $"Failed attempting to register file in restart manager: '{filePath}'" + exitMessage;
                    case GET_LIST_COUNT_FAIL:
                        return $"Failed getting list for count of processes which were accessing '{filePath}'" + exitMessage;
                    case GET_LIST_FAIL:
                        return $"Failed getting list for iteration of processes which were accessing '{filePath}'" + exitMessage;
                    default:
                        return $"Unknown fail when trying to dectect which processes were accessing '{filePath}'" + exitMessage;
                }
            }
            if (!processNames.Any()) {
                return $"File at '{filePath}' is not held by any processes";
            }
            // The plural ending depends on the count; for ["a","b"] the result is "File at 'p' is
            // held by the following processes:\na\nb".
            var baseMessage = $"File at '{filePath}' is held by the following process{(processNames.Count == 1 ? "" : "es")}:";
            return processNames.Aggregate(baseMessage, (current, processName) => current + "\n" + processName);
        }
    }
}
