namespace Quaratia.International
{
    /// <summary>
    /// Server-side license errors. Data should match the server-side exactly to ensure that client-side interpreters
    /// of license errors can operate on what expected error data they need.
    /// </summary>
    public enum LicenseErrorType
    {
        /// <summary>
        /// Values count up from zero; reordering members changes the numbers the server and client
        /// exchange.
        /// </summary>
        None,

        IncorrectLicensee,

        InvalidKeyForProduct,

        LicenseKeyExpired,

        InvalidCombination,

        /// <summary>
        /// Client should treat as expired for the license key, even though this is not an expired license.
        /// Client should unlock the trial license immediately by sending License Check Out and License Check In.
        /// </summary>
        NoSubscription,
    }
}
