/*
 * Builds the user-facing error and warning text, passing every English message through
 * Local.GetString so that the loaded translation table can replace it. The static readonly fields
 * are translated once, when the class is first used. The two GetString overloads map an error enum
 * (service/team-project errors or license errors) to a message and fill its placeholders from the
 * caller's extra message or project id. The remaining helpers assemble messages from runtime data:
 * a circular-reference chain, a missing local path, an invalid library, or a file saved by a newer
 * file version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Quaratia.Constants;
using Quaratia.Linq;

namespace Quaratia.International
{
    public static class Errors
    {
        /// <summary>
        /// These initializers run once, when Errors is first accessed, and read the translation
        /// table as it is at that moment. If LoadTranslationFile has not run yet, or runs later,
        /// the fields keep the English text. ClearTranslations does not change them either.
        /// </summary>
        public static readonly string LOGIN_REQUIRED = Local.GetString("Please sign in first.");
        public static readonly string MASTER_CIRCULAR_REFERENCE_TITLE = Local.GetString("Component in itself");
        public static readonly string SNAPSHOT_CIRCULAR_REFERENCE_TITLE = Local.GetString("Snapshot of itself");
        public static readonly string REPEATER_CIRCULAR_REFERENCE = Local.GetString("Repeater in a repeater");
        public static readonly string NO_PROJECT_NAME = Local.GetString("Please provide a name for your team project.");
        public static readonly string INVALID_PROJECT_NAME = Local.GetString("Not a valid project name.");
        public static readonly string NEED_LOCAL_DIR = Local.GetString("Please provide a local directory for your team project.");
        public static readonly string PATH_TOO_LONG = Local.GetString("The local directory's path is too long. Please choose a shorter path or project name.");
        public static readonly string NEED_REPO_LOCATION = Local.GetString("Please provide the location for your team project");
        public static readonly string INVALID_DIR = Local.GetString("This is an invalid directory. Please choose another one.");
        public static readonly string NOT_TEAMPROJECT_DIR = Local.GetString("This is not a valid team project directory. Please select a new directory.");
        public static readonly string NOT_TEAMPROJECT_LOC = Local.GetString("This is not a valid team project location. Please select a new location.");
        public static readonly string CANNOT_CREATE_DIR = Local.GetString("This directory could not be created. Please select another one.");
        public static readonly string IN_ANOTHER_TEAM = Local.GetString("This directory contains another Team Project. Please choose another directory.");
        public static readonly string IN_TEAM_REPO = Local.GetString("The local directory cannot be created in the team project directory. Please select another directory.");
        public static readonly string DIR_NOT_EMPTY = Local.GetString("This directory is not empty. The local directory for a team project must be empty.");
        public static readonly string CANNOT_CONNECT_SVN = Local.GetString("Cannot connect to the team project location.");
        public static readonly string NOMORE_REVISIONS = Local.GetString("Cannot find more revisions.");
        /// <summary>
        /// The lookup key is the English format string, with its {0} placeholder still in it. The
        /// argument is substituted only after translation, so a translated entry must keep the
        /// placeholder.
        /// </summary>
        public static readonly string UPLOADING_ERROR = Local.GetString("Error while uploading. Please try again or contact {0}.", "support@protodesk.example");
        public static readonly string RESET_PWD_SUCCESS = Local.GetString("Please check your email for a link to reset your password.");
        public static readonly string WEB_REQUEST_FORBIDDEN = Local.GetString("Quaratia Cloud ({0}) may be blocked by your internet policy.\nPlease contact your network administrator or {1} for help.", "app.protodesk.example", "support@protodesk.example");
        public static readonly string NAME_CANNOT_EMPTY = Local.GetString("The name entered was invalid. Names cannot be empty.\nPlease try again.");

        /// <summary>
        /// A compile-time constant that never goes through Local, so it is the same text in every
        /// language.
        /// </summary>
        public const string PRD_AXSHARE_URL = "app.protodesk.example";

        /// <summary>
        /// The value equals the field's name and is not translated, so it reads the same in every
        /// language.
        /// </summary>
        public const string FILE_VERSION_ERROR = "FILE_VERSION_ERROR";

        /// <summary>
        /// Expects names in chain order, with the repeated item at both ends. Two names mean a
        /// direct self-reference, which gets the short sentence. Any longer chain names its first
        /// entry and its second-to-last entry. For example, with A, B, C, A the count is 4, so the
        /// item at index 2 is used and the text reads "A contains an instance of C". The sequence
        /// is enumerated several times, so a lazily produced sequence is produced again on each
        /// pass.
        /// </summary>
        public static string GetCircularChainMessage(IEnumerable<string> names, bool forSnapShot)
        {
            // forSnapShot only picks the wording ("Snapshot referencing" instead of "instance
            // of"); the chain logic is the same for both. Math.Max keeps the index at 0 when there
            // are fewer than two names.
            string errors = forSnapShot
                                ? (names.Count() == 2
                                       ? Local.GetString("A Snapshot cannot reference the page or component that contains it.\n\n")
                                       : Local.GetString("{0} contains a Snapshot referencing {1}. Referencing {1} from {0} causes a circular reference.\n\n", names.First(), names.GetItemAt(Math.Max(names.Count() - 2, 0))))
                                : (names.Count() == 2
                                       ? Local.GetString("A Component cannot contain an instance of itself.\n\n")
                                       : Local.GetString("{0} contains an instance of {1}. Referencing {1} from {0} causes a circular reference.\n\n", names.First(), names.GetItemAt(Math.Max(names.Count() - 2, 0))));
            // The explanation is followed by the chain itself. Each name is formatted as "name
            // ==>" plus a newline, then the trailing arrow, spaces and newline are trimmed. For
            // example, A, B, A becomes "A ==>\nB ==>\nA".
            return errors + names.AggregateString(name => Local.GetString("{0} ==>\n", name)).TrimEnd('=', '>', '\n', ' ');
        }

        /// <summary>
        /// Turns a service or team-project error code into display text. additionalMessage and
        /// projectId default to empty strings, so a message whose placeholder was not supplied
        /// shows an empty gap rather than failing. Several codes fall through to one shared
        /// message.
        /// </summary>
        public static string GetString(AxshareErrorType errorType, string additionalMessage = "", string projectId = "")
        {
            switch (errorType)
            {
                // Unknown, generic and invalid-response errors share one message that appends
                // whatever detail the caller passed.
                case AxshareErrorType.UnKnown:
                case AxshareErrorType.AxShareException:
                case AxshareErrorType.InvalidReturnValue:
                    return Local.GetString("An error occurred accessing your team project. Please help us identify the issue by providing the steps that led to this error.\n{0}", additionalMessage);
                case AxshareErrorType.AuthenticationFailed:
                case AxshareErrorType.TokenExpired:
                    return Local.GetString("The email and password combination is not valid.");
                case AxshareErrorType.LoginLockedOut:
                    // additionalMessage carries the number of minutes to wait, as text.
                    return Local.GetString("Too many failed login attempts. Please retry in {0} minute(s).", additionalMessage);
                case AxshareErrorType.RepoTranTaken:
                    return Local.GetString("Another user was accessing this team project. Please try again.");
                case AxshareErrorType.UnlockFileFailed:
                case AxshareErrorType.CommitFailed:
                    return Local.GetString("Check In failed. Please try again.");
                case AxshareErrorType.CommitFilesOutDated:
                    return Local.GetString("Your copy of the team project is out of date. Please select \"Team > Get All Changes\" before checking in.");
                case AxshareErrorType.CannotFindFileKeyFor:
                    // additionalMessage carries the revision that could not be exported.
                    return Local.GetString("Error exporting revision {0}. Please try exporting another revision.", additionalMessage);
                case AxshareErrorType.NoPermissionToAccess:
                    return Local.GetString("Your account needs an RP Publisher seat or an Quaratia RP Enterprise subscription. Please contact your admin of Quaratia Cloud");
                case AxshareErrorType.FilesystemAccessError:
                    // Messages in this group about locating or accessing a project take the
                    // location from projectId, not from additionalMessage.
                    return Local.GetString("Your account needs permission to access this project at {0}. If you were invited to the workspace, please sign in to Quaratia Cloud to accept the invitation.", projectId);
                case AxshareErrorType.ShortcutNotExist:
                    return Local.GetString("A team project could not be found at {0}.", projectId);
                case AxshareErrorType.ShortcutHasNoRepository:
                    return Local.GetString("The item at {0} is not a valid team project.", projectId);
                case AxshareErrorType.ShortcutDeleted:
                    return Local.GetString("The team project at {0} has been deleted.", projectId);
                case AxshareErrorType.ServerNoResponse:
                    return Local.GetString("Unable to connect. Please make sure you have an internet connection and try again.");
                case AxshareErrorType.ConnectionErrorOffline:
                    // With no extra text, a generic connection message is shown. Otherwise
                    // additionalMessage is shown as the target that could not be reached.
                    if (additionalMessage.IsNullOrEmpty())
                        return Local.GetString("Unable to connect to Quaratia Cloud. Please try again or contact support@protodesk.example.");
                    else
                        return Local.GetString("Unable to connect to \n{0}\n\nIf you are not working offline, please try again.", additionalMessage);
                case AxshareErrorType.SVNCannotFindTeamDirectory:
                    // additionalMessage is the team directory path that was looked for.
                    return Local.GetString("The team directory could not be found at:\n{0}\n\nThe team directory must exist before a team project can be created. Please try again or repoint the team directory for this project."
                        , additionalMessage);
                case AxshareErrorType.FilesCheckedOutByOthers:
                    // additionalMessage is the pre-formatted list of items; this method does not
                    // build it.
                    return Local.GetString("The following items are already checked out by another user: {0}", additionalMessage);
                case AxshareErrorType.FilesDeleted:
                    // The list of removed items arrives already formatted in additionalMessage.
                    return Local.GetString("The following pages, components, and project properties have been deleted from the team directory, and were removed from your copy of the team project.\n\n{0}", additionalMessage);
                case AxshareErrorType.HaveConflicts:
                    return Local.GetString("The following pages and components have been checked in since your last update. You have edited them\nwithout check out. Please resolve these conflicts by checking in these pages and components before continuing to make changes to them:\n\n{0}", additionalMessage);
                case AxshareErrorType.LockFileFailed:
                    return Local.GetString("Check out failed. Please try again.");
                case AxshareErrorType.CreateShortCutParentDeleted:
                    return Local.GetString("Cannot find folder {0}.", additionalMessage);
                case AxshareErrorType.NotATeamProject:
                    return Local.GetString("This is not a team project.");
                case AxshareErrorType.ExportPathReadOnly:
                    return Local.GetString("This file is read only. Please save as a different file name.");
                case AxshareErrorType.TeamDirectoryNotFound:
                    return Local.GetString("There was a problem accessing the cloud copy of project {0}. Please try again or contact support@protodesk.example if you need assistance."
                        , additionalMessage);
                case AxshareErrorType.CleanUpBackUpFileNotCreated:
                    return Local.GetString("A backup RP file must be created before the clean up can continue.");
                case AxshareErrorType.CleanUpFileLocked:
                    return Local.GetString(
"An error occured removing this SVN file from the local copy.\n\n{0}\n\nAnother application (like a virus scanner) may be locking the file.\nPlease close that application or restart the computer and try clean up again.", additionalMessage);
                case AxshareErrorType.WorkingCopyLocked:
                    // {0} is the name of the operation that failed, taken from additionalMessage.
                    // {1} is a menu path built from the separately translated "Team" and "Clean up
                    // local copy" labels, so it matches the menu in the current language.
                    return Local.GetString(
"The {0} failed due to a \"Working Copy Locked\" error.\n\nPlease try again. If the error continues, you can use\n{1} to try to repair the local copy or get a new local copy and import any changes.\n\nIf you would like to report this error, click Continue.", additionalMessage, Localizations.GetMenuPath(Local.GetString("Team"), Local.GetString("Clean up local copy")));
                case AxshareErrorType.OpenFileReadOnly:
                    return Local.GetString("This file is marked read only and cannot be opened.");
                case AxshareErrorType.InReadonlyMode:
                    // A caller-supplied reason replaces the default maintenance sentence. The rest
                    // of the text is kept either way.
                    return Local.GetString("{0}\n\nYou can continue to work on your project, but will not be able to check in or send changes. Please try again soon."
                        , (additionalMessage.IsNullOrEmpty()
                            ? Local.GetString("Quaratia Cloud is currently undergoing maintenance.")
                            : additionalMessage)
                        );
                case AxshareErrorType.LocalFolderAccessError:
                    return Local.GetString("Cannot access the local copy at {0}.\n\nPlease make sure you have permissions and are able to access this location.", additionalMessage);
                case AxshareErrorType.AccountNotFound:
                    return Local.GetString("Account was not found.");
                case AxshareErrorType.ShortcutGenerationFailed:
                case AxshareErrorType.ShortcutStillGenerating:
                    return Local.GetString("This library is currently being uploaded, please try again shortly.");
                case AxshareErrorType.ShortcutTypeMissMatch:
                    // This is the only message here that takes both arguments: projectId fills {0}
                    // and additionalMessage names the kind of item that was expected.
                    return Local.GetString("The item at {0} is not a valid {1}.", projectId, additionalMessage);
                case AxshareErrorType.FileTooNew:
                    return Local.GetString("Your Quaratia Cloud server has not been updated to support projects coming from this version of Quaratia RP.\n\nPlease contact your system administrator to upgrade.");
                case AxshareErrorType.CannotCreateUser:
                    return Local.GetString("Cannot create user, please contact your System Administrator.");
                case AxshareErrorType.PreventNewUsers:
                    return Local.GetString("Please go to app.protodesk.example to sign up for a new account.");
                case AxshareErrorType.UserPasswordTooShort:
                    return Local.GetString("Please enter at least 8 characters for your password.");
                case AxshareErrorType.TrailingSpaceInPassword:
                    return Local.GetString("Leading and trailing spaces are not allowed in your password.");
                case AxshareErrorType.EmptyPassword:
                    return Local.GetString("Please enter a password.");
                case AxshareErrorType.EmailIsInvalid:
                    return Local.GetString("The email address is not valid.");
                case AxshareErrorType.EmailAlreadyInUse:
                    return Local.GetString("The email is already in use.");
                case AxshareErrorType.ShouldNotPublishToTeam:
                    return Local.GetString("{0} is a team project that automatically updates when you check in or send changes. To publish to a separate link, use \"Create a new project\"."
                                           , projectId);
                case AxshareErrorType.SamlCannotResetPassword:
                    return Local.GetString("Please reset your password through your identity provider or IT team.");
                case AxshareErrorType.TeamProjectDowngraded:
                    // The text is interpolated before the lookup, so the lookup key already
                    // contains the project id and version numbers. It can only match a translation
                    // entry written for those exact values, so this message is shown in English.
                    // Only the major part of the running assembly version is inserted.
                    return Local.GetString(
                           $"The team project with the project ID {projectId} has been downgraded to Quaratia RP {additionalMessage} and cannot be accessed from Quaratia RP {AxConstants.ASSEMBLY_VERSION.Major}.\n" +
                           $"To use the project, open Quaratia RP {additionalMessage} and get a new local copy with \"Team > Get and Open Team Project...\", or contact support@protodesk.example for help.");
                // Codes not listed above return additionalMessage unchanged and untranslated,
                // which is an empty string when the caller passed nothing.
                default:
                return additionalMessage;
            }
        }

        /// <summary>
        /// Builds the prompt that asks whether to create a missing path; path is inserted as given.
        /// </summary>
        public static string LocalDoesNotExist(string path)
        {
            return Local.GetString("{0} does not exist.\nWould you like to create it?", path);
        }

        public static string InvalidLibrary(string name)
        {
            return Local.GetString("The item at {0} is not a valid library.", name);
        }

        /// <summary>
        /// Maps a license check result to text. productName is used only by the wrong-product
        /// message. Unlisted results give an empty string.
        /// </summary>
        public static string GetString(LicenseErrorType licenseError, string productName = "")
        {
            switch (licenseError)
            {
                case LicenseErrorType.InvalidCombination:
                    return Local.GetString("The licensee or key is not valid.");
                case LicenseErrorType.IncorrectLicensee:
                    return Local.GetString("The licensee does not match the key. Please verify the licensee.");
                case LicenseErrorType.InvalidKeyForProduct:
                    return Local.GetString("This key is not valid for {0}. Please <a>www.protodesk.example/buy-upgrade||upgrade your license</a>.", productName);
                case LicenseErrorType.LicenseKeyExpired:
                    return Local.GetString("This license key has expired.");
                case LicenseErrorType.NoSubscription:
                    return Local.GetString("No subscription is assigned to your account.");
                default:
                    return "";
            }
        }

        /// <summary>
        /// DifferingDigit is computed against the current file version, and the same digits value
        /// is passed to ToString for both versions, so both print with the same number of parts.
        /// </summary>
        public static string GetFileLoadError(AxVersion fileVersion, bool beta = false)
        {
            var digits = fileVersion.DifferingDigit(AxConstants.CurrentFileVersion);
            // beta selects which update link from Localizations is placed in {2}.
            return Local.GetString("This file was created in Quaratia RP {0}. Your current version, {1}, cannot open files from version {0}.\r\n\r\nTo open this file please update to the latest version:\r\n{2}", fileVersion.ToString(digits), AxConstants.CurrentFileVersion.ToString(digits), beta ? Localizations.BETA_LINK : Localizations.UPDATE_LINK);
        }
    }
}
