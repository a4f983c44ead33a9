namespace Quaratia.International
{
    /// <summary>
    /// Various error codes for AxShare feature usage. Values may correlate to equivalent server-side error codes.
    /// </summary>
    /// <remarks>
    /// Please update the AxshareErrorConverter when changes are made in this enum!
    /// </remarks>
    public enum AxshareErrorType
    {
        /// <summary>
        /// Members without explicit values count up from zero, so inserting one above shifts every
        /// later code until the first explicit value.
        /// </summary>
        None,

        UnKnown,

        AxShareError,

        AxShareException,

        AuthenticationFailed,

        TokenExpired,

        /// <summary>
        /// From Server: A user has attempted to log in more times with an incorrect username/password
        /// combination than configured on the account preferences page for Password Attempts, and logins
        /// for the amount of time configured on the same page for Lockout are being blocked.
        /// </summary>
        LoginLockedOut,

        InReadonlyMode,

        /// <summary>
        /// From Server: Indicates that the current logged-in account does not have the necessary rights for a
        /// particular list or operation.
        /// </summary>
        NoPermissionToAccess,

        CreateShortCutParentDeleted,

        ShortcutNotExist,

        ShortcutHasNoRepository,

        ShortcutDeleted,

        CannotFindVersionFile,

        EntryForShortcutNotFound,

        CannotFindFileKeyFor,

        RepoTranTaken,

        LockFileFailed,

        UnlockFileFailed,

        CommitFailed,

        /// <summary>
        /// For an AxShare Publish within a shortcut, this indicates that one or more files selected to publish was modified since
        /// last checkout (if return checkouts is checked) or simply since the last local version of said file was pulled from the server.
        /// </summary>
        CommitFilesOutDated,

        FilesCheckedOutByOthers,

        FilesDeleted,

        HaveConflicts,

        /// <summary>
        /// Indicates that one or more files selected to Publish did not have proper write access on disk
        /// when publish was called on a shortcut.
        /// </summary>
        ExportPathReadOnly,

        OpenFileReadOnly,

        /// <summary>
        /// Indicates that the axshare server is not responding; typically a 500-level error under the hood.
        /// Does not indicate any offline state because our server is believed to be resiliant to clients being out of sync
        /// and unable to connect for extended periods of time.
        /// </summary>
        ServerNoResponse,

        ConnectionErrorOffline,

        SVNCannotFindTeamDirectory,

        InvalidReturnValue,

        WorkingCopyLocked,

        TeamDirectoryNotFound,

        CleanUpBackUpFileNotCreated,

        CleanUpFileLocked,

        NotATeamProject,

        LocalFolderAccessError,

        AccountNotFound,

        ShortcutTypeMissMatch,

        ShortcutGenerationFailed,

        ShortcutStillGenerating,

        FileTooNew,

        /// <summary>
        /// Indicates that the account requires an Enterprise subscription tier to perform this action.
        /// </summary>
        EnterpriseRequired,

        CannotCreateUser,

        PreventNewUsers,

        UserPasswordTooShort,

        /// <summary>
        /// From Server: Indicates that the user (in AxShare Enterprise environments only) must contain at least one symbol
        /// due to admin settings regarding password constraints.
        /// </summary>
        UserPasswordTooShortRP9 = 60,

        /// <summary>
        /// Set to 45 so it and the members after it count 45, 46, 47 and so on; EmptyPassword is 46
        /// and TeamProjectDowngraded is 50.
        /// </summary>
        TrailingSpaceInPassword = 45,

        EmptyPassword,

        /// <summary>
        /// Indicates that the provided email address does not look like a valid email address.
        /// </summary>
        EmailIsInvalid,

        /// <summary>
        /// Indicates that the provided email address has already been taken by another user in the system.
        /// </summary>
        EmailAlreadyInUse,

        /// <summary>
        /// Indicates that the Save from Preupload failed remotely.
        /// </summary>
        SaveFromPreuploadFailed,

        /// <summary>
        /// Indicates that the Team Project Downgraded due to the paid percentage is less than last month
        /// </summary>
        TeamProjectDowngraded,

        /// <summary>
        /// Explicit values from here on are grouped in hundreds by area: SAML at 600, LDAP at 700,
        /// Enterprise licence at 800, redemption at 900.
        /// </summary>
        ShouldNotPublishToTeam = 100,

        /// <summary>
        /// Indicates that the account attempted this action and was told to redirect to SAML for authentication.
        /// </summary>
        SamlRedirectToIdp = 600,

        /// <summary>
        /// Indicates that the account type on the remote server is SAML but does not match the local SAML account (NameID)
        /// </summary>
        SamlUserMismatched = 601,

        /// <summary>
        /// Indicates that the account type on the remote server is SAML and that we do not currently allow in-app password resets for SAML accounts.
        /// </summary>
        SamlCannotResetPassword = 602,

        /// <summary>
        /// Indicates that the account type on the remote server is LDAP which requires the password to be sent in cleartext when logging in.
        /// </summary>
        LdapRequiresClearPassword = 700,

        /// <summary>
        /// Indicates that the Quaratia Share Enterprise license has expired.
        /// </summary>
        AseExpired = 800,

        /// <summary>
        /// Indicates that we tried to connect to the cloud when the ASE server was expected.
        /// </summary>
        NotUsingEnterprise = 810,

        /// <summary>
        /// Values may match server codes, so a number here must not be changed without the matching
        /// server value.
        /// </summary>
        RedemptionKeyNotFound = 900,

        /// <summary>
        /// Indicates that the destination was not able to be saved to
        /// </summary>
        FilesystemAccessError = 950

    }
}
