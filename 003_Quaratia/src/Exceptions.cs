/*
 * Defines the exception types for version errors, grouped package failures and invalid documents.
 */
using System;
using System.Collections.Generic;
using Quaratia.Linq;
using Quaratia.International;

namespace Quaratia {
    public class AxVersionException : Exception {
        public readonly AxshareErrorType ExceptionType;
        public readonly Guid? ExceptionId;
        /// <summary>
        /// True when an exception id was given or when the error type is UnKnown,
        /// InvalidReturnValue or AxShareException.
        /// </summary>
        public bool NeedAttention {
            get {
                return ExceptionId.HasValue
                    || ExceptionType == AxshareErrorType.UnKnown
                    || ExceptionType == AxshareErrorType.InvalidReturnValue
                    || ExceptionType == AxshareErrorType.AxShareException;
            }
        }

        /// <summary>
        /// The message text comes from Errors.GetString, given the type, the message and the
        /// project id.
        /// </summary>
        public AxVersionException(AxshareErrorType errorType, string errMsg = "", Guid? exceptionId = null, string projectId="")
            : base(Errors.GetString(errorType, errMsg, projectId))
        {
            ExceptionType = errorType;
            ExceptionId = exceptionId;
        }

        /// <summary>
        /// Uses the message as given and leaves ExceptionId null, so NeedAttention depends on the
        /// type alone.
        /// </summary>
        public AxVersionException(AxshareErrorType errorType, string message)
            : base(message)
        {
            ExceptionType = errorType;
        }
    }

    public class PackageAggregateException : AggregateException {
        /// <summary>
        /// Recomputed on each read: it keeps the inner exceptions that are PackageException, passes
        /// PackageId as the key to Distinct, and then selects the names.
        /// </summary>
        public IEnumerable<string> PackageNamesDistinctById {
            get {
                return InnerExceptions.OfType<PackageException>()
                    .Distinct(p => p.PackageId)
                    .Select(e => e.PackageName);
            }
        }

        public PackageAggregateException(IEnumerable<PackageException> packageExceptions) : base(packageExceptions) {}
        public PackageAggregateException(string message, IEnumerable<PackageException> packageExceptions) : base(message, packageExceptions) { }
    }

    public class PackageException : Exception {
        /// <summary>
        /// Name and id are set after construction; the constructor fills in only the message and
        /// the inner exception.
        /// </summary>
        public string PackageName { get; set; }
        public Guid PackageId { get; set; }

        public PackageException(string message, Exception originalException):base(message, originalException){}
    }

    public class InvalidDocumentException:Exception
    {
        public InvalidDocumentException(string message) : base(message) {}
    }
}
