using System;
using System.Collections.Generic;
using Quaratia.Linq;

namespace Quaratia {
    //this class is used for exceptions where when caught showing a dialog with more details would be helpful
    public class DetailedException : Exception {
        /// <summary>
        /// One "key : value" line per entry; an empty dictionary gives an empty message.
        /// </summary>
        public DetailedException(Exception e, Dictionary<string, string> details) : base(GetMessage(details), e) { }

        private static string GetMessage(Dictionary<string, string> details) {
            return details.Aggregate("", (current, detail) => current + detail.Key + " : " + detail.Value + "\n");
        }
    }
}
