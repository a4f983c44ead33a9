/*
 * Wraps an exception, reusing its message and keeping it as the inner exception.
 */
using System;

namespace Quaratia {
    public class IgnoredException:Exception {
        public IgnoredException(Exception e) : base(e.Message, e) { }
    }
}
