using Quaratia.Constants;
using System;


namespace Quaratia.International
{
    public class Localizations
    {
        /// <summary>
        /// True only when the lookup returns its own key unchanged, meaning the loaded language has
        /// no entry for CAN_CHECK_FOR_UPDATES; this assumes Local.GetString falls back to the key
        /// when a translation is missing.
        /// </summary>
        public static bool LegacyCanUpdateCurrentCulture => Local.GetString(@"CAN_CHECK_FOR_UPDATES") == @"CAN_CHECK_FOR_UPDATES"; // specific indicator for legacy language

        /// <summary>
        /// This function takes one or more strings and builds a Mac menu item path
        /// For example GetMenuPath("File", "Publish") will return 'File -> Publish'
        /// </summary>
        public static string GetMenuPath(params string[] items)
        {
            // Items are joined with " -> " and the whole path is wrapped in single quotes; with no
            // items the result is just ''.
            return $"'{String.Join(" -> ", items)}'";
        }

        /// <summary>
        /// Only the "ex." prefix is localized; the bracketed expression stays literal because it is
        /// rule syntax, not display text.
        /// </summary>
        public static readonly string EXAMPLE_REPEATER_RULE = $"{Local.GetString(@"ex.")} [[Item.First_Name == 'Vanessa']]";

        public static readonly string TEXT_LITERAL_INLINE_HINT = Local.GetString(@"Enter value or custom expression");

        public static readonly string YES = Local.GetString(@"Yes");
        public static readonly string NO = Local.GetString(@"No");

        #region Client Download Link

        /// <summary>
        /// The options text is appended straight after BETA_LINK, as CLIENT_DOWNLOAD_LINK does after
        /// its path.
        /// </summary>
        public static string CLIENT_DOWNLOAD_BETA_LINK(string options) => BETA_LINK + options;

        /// <summary>
        /// The options text is appended straight after the path, so callers pass any query string
        /// complete with its leading separator.
        /// </summary>
        public static string CLIENT_DOWNLOAD_LINK(string options) => Local.GetString(@"http://www.vendor.example/client-download{0}", options);



        #endregion

        public static readonly string COPY_RIGHT = Local.GetString("© 2002-{0} Example Vendor, Inc.\nAll rights reserved.", Quaratia.Constants.AxConstants.COPYRIGHT_YEAR_DYNAMIC);
        /// <summary>
        /// The whole format is "{0}", so translators cannot change the version text, only wrap it.
        /// </summary>
        public static readonly string FULL_VERSION_STRING = Local.GetString(@"{0}", AxConstants.DISPLAY_ASSEMBLY_VERSION);
        public static readonly string PATENT_MARK = Local.GetString(@"Pat. www.vendor.example/patent");
        public static readonly string ATTRIBUTIONS_LINK = Local.GetString(@"http://www.vendor.example/support/reference/attributions");

        public static readonly string SHORTCUTS_LINK = Local.GetString(@"https://docs.vendor.example/vendor-rp/reference/keyboard-shortcuts/");

        /// <summary>
        /// The &amp; marks the menu mnemonic letter; translations should keep exactly one &amp; in
        /// them.
        /// </summary>
        public static string ABOUT_QUARATIA(string productName) => Local.GetString(@"&About {0}...", productName);
        public static string HIDE_QUARATIA(string productName) => Local.GetString(@"&Hide {0}", productName);
        public static string QUIT_QUARATIA(string productName) => Local.GetString(@"&Quit {0}", productName);

        public static  readonly string QUARATIA_LINK = Local.GetString(@"http://www.vendor.example");
        public static readonly string FORUM_LINK = Local.GetString(@"http://www.vendor.example/forum");
        public static readonly string BLOG_LINK = Local.GetString(@"http://www.vendor.example/blog");
        public static readonly string PURCHASE_LINK = Local.GetString(@"http://www.vendor.example/buy");
        public static readonly string LICENSE_LINK = Local.GetString(@"http://www.vendor.example/activating-your-license");
        public static readonly string PORTAL_LINK = Local.GetString(@"https://www.vendor.example/portal");
        public static readonly string UPDATE_LINK = Local.GetString(@"http://www.vendor.example/update");
        public static readonly string BETA_LINK = Local.GetString(@"http://www.vendor.example/beta");
        public static readonly string SUPPORT_LINK = Local.GetString(@"http://www.vendor.example/support");
        public static readonly string TUTORIALS_LINK = Local.GetString(@"http://www.vendor.example/tutorials");
        public static readonly string VIDEOS_LINK = Local.GetString(@"http://www.vendor.example/videos");
        public static readonly string SEARCH_LINK = Local.GetString(@"http://www.vendor.example/search");
        public static readonly string DOWNLOAD_WIDGET_LIBRARIES_LINK = Local.GetString(@"http://www.vendor.example/download-widget-libraries");
        public static readonly string FACEBOOK_LINK = Local.GetString("https://www.facebook.com/vendorrp/");
        public static readonly string TWITTER_LINK = Local.GetString(@"https://twitter.com/vendorrp");
        public static readonly string NEW_IN_8_LINK = Local.GetString(@"http://www.vendor.example/c/blog/category/45-vendor-rp-8-beta.html");
        public static readonly string NEW_IN_9_LINK = Local.GetString(@"http://www.vendor.example/new-in-9");
        public static readonly string NEW_IN_10_LINK = Local.GetString(@"https://www.vendor.example/blog/category/new-updates");
        public static readonly string NEW_IN_11_LINK = Local.GetString(@"http://www.vendor.example/new-in-rp11");

        public static readonly string MANAGE_LICENSE_LINK = Local.GetString(@"https://www.vendor.example/portal/user/licenses");
        public static readonly string QUARATIA_CLOUD_LINK = Local.GetString(@"https://app.vendor-cloud.example");
        /// <summary>
        /// This is a const rather than a localized lookup, so it is fixed at compile time and stays
        /// the same in every language.
        /// </summary>
        public const string PRD_AXSHARE_URL = @"app.vendor-cloud.example";

        public static readonly string EDIT_USER_PROFILE_LINK = Local.GetString(@"https://www.vendor.example/portal/profile");


        /// <summary>
        /// This is an instance field, unlike the static fields around it, so it is filled in again
        /// for each Localizations that is created. Entries repeat, such as "Login failed", so
        /// positions in the list matter and duplicates must not be merged or reordered.
        /// </summary>
        public readonly string[] AXSHARE_MESSAGES = new[]
        {
            @"Please go to app.vendor-cloud.example to sign up for a new account.".GetLocal(),
            "Invalid request.".GetLocal(),
            @"Please enter a password.".GetLocal(),
            @"The email address is not valid".GetLocal(),
            @"The email is already in use".GetLocal(),
            @"Login failed".GetLocal(),
            @"Error retrieving folder".GetLocal(),
            @"Folder with this name already exists".GetLocal(),
            @"A prototype with this name already exists. Would you like to replace it?".GetLocal(),
            @"The owner of this shared folder has reached the prototype limit for their account.".GetLocal(),
            @"Prototype Id is invalid".GetLocal(),
            @"The prototype does not have a valid filesystem entry.".GetLocal(),
            @"Prototype has been deleted".GetLocal(),
            @"Login failed".GetLocal(),
            @"Error retrieving user filesystem".GetLocal(),
            @"Error with user's filesystems".GetLocal(),
            @"Login failed".GetLocal(),
            @"Error retrieving folder".GetLocal(),
            @"Prototype Id is invalid".GetLocal(),
            @"The prototype does not have a valid filesystem entry.".GetLocal(),
            @"Parent folder is invalid.".GetLocal(),
            @"Parent folder has been deleted.".GetLocal(),
            @"Please enter a name. ".GetLocal(),
            @"Name is too long. ".GetLocal(),
            @"A prototype or folder with this name already exists in this folder. ".GetLocal(),
            @"The password must be at least 4 characters.".GetLocal(),
            @"The access code must be at least 4 characters.".GetLocal(),
            @"Shortcut key not found".GetLocal(),
            @"Prototype has been deleted".GetLocal(),
            @"Entry for shortcut not found".GetLocal(),
            @"Unknown result.".GetLocal(),
            @"Generating...".GetLocal(),
            @"Generation failed".GetLocal(),
            @"Generation canceled: prototype deleted".GetLocal(),
            @"Generation successful".GetLocal()
        };

        #region Menus

        public static readonly string HIDE_OTHERS = Local.GetString(@"Hide &Others");
        public static readonly string SHOW_ALL = Local.GetString(@"&Show All");
        public static readonly string WINDOW_MENU = Local.GetString(@"Window");
        public static readonly string WINDOW_MINIMIZE = Local.GetString(@"&Minimize");
        public static readonly string WINDOW_ZOOM = Local.GetString(@"&Zoom");
        public static readonly string WINDOW_BRING_TO_FRONT = Local.GetString(@"&Bring All to Front");

        #endregion
        #region Start

        public static readonly string NO_GEN_NO_PAGES = Local.GetString(@"Please add pages before generating the HTML.");

        #endregion

        #region Welcome

        public static readonly string WELCOME_NEW = Local.GetString(@"Create New");
        public static readonly string WELCOME_NEW_RP_FILE = Local.GetString(@"RP File");
        public static readonly string WELCOME_NEW_WIDGET_LIBRARY = Local.GetString(@"Widget Library");

        public static readonly string WELCOME_RECENT = Local.GetString(@"Open an Existing File");
        public static readonly string WELCOME_OPEN = Local.GetString(@"Open...");
        public static readonly string WELCOME_CLOSE = Local.GetString("Cancel");
        public static readonly string WELCOME_EXIT = Local.GetString("Exit");
        public static readonly string WELCOME_DONT_SHOW = Local.GetString(@"Don't show this at startup.");
        public static readonly string WELCOME_ENTER_LICENSE = Local.GetString(@"Enter License Key");

        public static readonly string WELCOME_LEARN = Local.GetString(@"Learn");
        public static readonly string INTRO_VIDEO = Local.GetString(@"90 sec intro video >");
        public static readonly string INTRO_VIDEO_LINK = Local.GetString(@"http://www.vendor.example/learn/intro");
        public static readonly string GETTING_STARTED = Local.GetString(@"10 min getting started file >");
        public static readonly string CORE_TRAINING = Local.GetString(@"1 hour core training >");
        public static readonly string TRAINING_LINK = Local.GetString(@"http://www.vendor.example/training");
        public static readonly string TRAINING_BASICS = Local.GetString(@"http://www.vendor.example/support/training/basics");
        public static readonly string TRAINING_IX_BUTTON = Local.GetString(@"http://www.vendor.example/support/training/interactive-button-tutorial");
        /// <summary>
        /// The path has a double slash, and it is passed through GetString as written, so a
        /// translation has to match it exactly.
        /// </summary>
        public static readonly string TRAINING_STYLES = Local.GetString(@"http://www.vendor.example//support/reference/widget-and-page-styles");
        public static readonly string TRAINING_SNAPSHOT = Local.GetString(@"http://www.vendor.example/support/reference/snapshot-widgets");

        #endregion

        public static readonly string CONNECTION_HELP_LINK = Local.GetString(@"https://www.vendor.example/support/reference/troubleshooting-vendor-share-connection");


        #region Support

        public static readonly string CONTACT_US = Local.GetString(@"Send us a message >");
        public static readonly string SUPPORT_EMAIL = Local.GetString(@"support@vendor.example");

        public static readonly string NEW_IN_7 = Local.GetString(@"New in 7 >");
        public static readonly string NEW_IN_7_LINK = Local.GetString(@"http://www.vendor.example/news/new-in-7");

        public static readonly string FEEDBACK_TITLE = Local.GetString("Contact Support");
        public static readonly string ERROR_TITLE = Local.GetString("Report Error");
        public static readonly string SEND_ME_A_COPY = Local.GetString("Send me a copy");
        #endregion

        /// <summary>
        /// The order of these shape names is part of the list itself; inserting or removing an
        /// entry shifts every position after it.
        /// </summary>
        private readonly string[] Flow = new[]
        {
            @"Rectangle".GetLocal(),//Rectangle
            @"Stacked Rectangle".GetLocal(),//Stacked Rectangle
            @"Rounded Rectangle".GetLocal(),//Rounded Rectangle
            @"Stacked Rounded".GetLocal(),//Stacked Rounded
            @"Beveled Rectangle".GetLocal(),//Beveled Rectangle
            @"Diamond".GetLocal(),//Diamond
            @"File".GetLocal(),//File
            @"Stacked File".GetLocal(),//Stacked File
            @"Bracket".GetLocal(),//Bracket
            @"Semicircle".GetLocal(),//Semicircle
            @"Triangle".GetLocal(),//Triangle
            @"Trapezoid".GetLocal(),//Trapezoid
            @"Ellipse".GetLocal(),//Ellipse
            @"Hexagon".GetLocal(),//Hexagon
            @"Parallelogram".GetLocal(),//Parallelogram
            @"Actor".GetLocal(),//Actor
            @"Database".GetLocal(),//Database
            @"Image".GetLocal()//Image
        };

        /// <summary>
        /// Entries come in groups of widget name, optional default text, then a description. The
        /// &lt;a&gt;target||label&lt;/a&gt; markup inside a description has to survive translation
        /// intact, and the order must stay the same.
        /// </summary>
        private readonly string[] Default = new[]
        {
            @"Common".GetLocal(),//Common
            @"Image".GetLocal(),//Image
            @"Add pictures and create image buttons. Double-click to import an image.

<a>www.vendor.example/7/widgets/image||Learn more</a>".GetLocal(),//Add pictures and create image buttons. Double-click to import an image. Learn more
            @"Heading 1".GetLocal(),//Heading 1
            @"Heading 1".GetLocal(),//Heading 1
            @"Add primary headings.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Add primary headings. Learn more
            @"Heading 2".GetLocal(),//Heading 2
            @"Heading 2".GetLocal(),//Heading 2
            @"Add secondary headings.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Add secondary headings. Learn more
            @"Label".GetLocal(),//Label
            @"Label".GetLocal(),//Label
            @"Add labels that fit to the width of the text by default.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Add labels that fit to the width of the text by default. Learn more
            @"Paragraph".GetLocal(),//Paragraph
            @"Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean euismod bibendum laoreet. Proin gravida dolor sit amet lacus accumsan et viverra justo commodo. Proin sodales pulvinar tempor. Cum sociis natoque penatibus et magnis dis parturient montes, nascetur ridiculus mus. Nam fermentum, nulla luctus pharetra vulputate, felis tellus mollis orci, sed rhoncus sapien nunc eget odio.".GetLocal(),//Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean euismod bibendum laoreet. Proin gravida dolor sit amet lacus accumsan et viverra justo commodo. Proin sodales pulvinar tempor. Cum sociis natoque penatibus et magnis dis parturient montes, nascetur ridiculus mus. Nam fermentum, nulla luctus pharetra vulputate, felis tellus mollis orci, sed rhoncus sapien nunc eget odio.
            @"Add paragraphs of text.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Add paragraphs of text. Learn more
            @"Rectangle".GetLocal(),//Rectangle
            @"Add rectangles and rounded rectangles for backgrounds or laying out a design.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Add rectangles and rounded rectangles for backgrounds or laying out a design. Learn more
            @"Placeholder".GetLocal(),//Placeholder
            @"Reserve a place for images and content. Right-click and choose Convert to Image to replace it with an image widget.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Reserve a place for images and content. Right-click and choose Convert to Image to replace it with an image widget. Learn more
            @"Button Shape".GetLocal(),//Button Shape
            @"ACTION".GetLocal(),//ACTION
            @"Add and style a variety of shapes to use as buttons, backgrounds, or callouts.

<a>www.vendor.example/7/widgets/shape||Learn more</a>".GetLocal(),//Add and style a variety of shapes to use as buttons, backgrounds, or callouts. Learn more
            @"Horizontal Line".GetLocal(),//Horizontal Line
            @"Create a horizontal separator.

<a>www.vendor.example/7/widgets/lines||Learn more</a>".GetLocal(),//Create a horizontal separator. Learn more
            @"Vertical Line".GetLocal(),//Vertical Line
            @"Create a vertical separator.

<a>www.vendor.example/7/widgets/lines||Learn more</a>".GetLocal(),//Create a vertical separator. Learn more
            @"Hot Spot".GetLocal(),//Hot Spot
            @"Overlay transparent rectangles on images and other widgets to add interactivity to a region.

<a>www.vendor.example/7/widgets/hot-spot||Learn more</a>".GetLocal(),//Overlay transparent rectangles on images and other widgets to add interactivity to a region. Learn more
            @"Dynamic Panel".GetLocal(),//Dynamic Panel
            @"State1".GetLocal(),//State1
            @"Add multi-state containers where the current state can be set dynamically like carousels. Create pin to browser (fixed/sticky) elements, drag and drop interactions, swipe interactions, and 100% wide backgrounds.

<a>www.vendor.example/7/learn/dynamic-panels||Learn more</a>".GetLocal(),//Add multi-state containers where the current state can be set dynamically like carousels. Create pin to browser (fixed/sticky) elements, drag and drop interactions, swipe interactions, and 100% wide backgrounds. Learn more
            @"Inline Frame".GetLocal(),//Inline Frame
            @"Embed pages or external content like maps and videos within a page.

<a>www.vendor.example/7/widgets/inline-frame||Learn more</a>".GetLocal(),//Embed pages or external content like maps and videos within a page. Learn more
            @"Repeater".GetLocal(),//Repeater
            @"Create datasets and present the data in widgets. Add, edit, and remove rows from dynamic tables or grids. Design product listings that can be sorted and filtered.

<a>www.vendor.example/7/learn/repeater||Learn more</a>".GetLocal(),//Create datasets and present the data in widgets. Add, edit, and remove rows from dynamic tables or grids. Design product listings that can be sorted and filtered. Learn more
            @"Forms".GetLocal(),//Forms
            @"Text Field".GetLocal(),//Text Field
            @"Create single line input fields for text like emails, passwords, or numbers.

<a>www.vendor.example/7/widgets/text-field||Learn more</a>".GetLocal(),//Create single line input fields for text like emails, passwords, or numbers. Learn more
            @"Text Area".GetLocal(),//Text Area
            @"Create multiline input fields for text.

<a>www.vendor.example/7/widgets/text-area||Learn more</a>".GetLocal(),//Create multiline input fields for text. Learn more
            @"Droplist".GetLocal(),//Droplist
            @"Create single line input fields to make a single selection from a list of options.

<a>www.vendor.example/7/widgets/droplist||Learn more</a>".GetLocal(),//Create single line input fields to make a single selection from a list of options. Learn more
            @"List Box".GetLocal(),//List Box
            @"Create multiline input fields to make a single or multiple selections from a list of options.

<a>www.vendor.example/7/widgets/list-box||Learn more</a>".GetLocal(),//Create multiline input fields to make a single or multiple selections from a list of options. Learn more
            @"Checkbox".GetLocal(),//Checkbox
            @"Checkbox".GetLocal(),//Checkbox
            @"Create fields that can be marked as selected or not selected. Commonly used to present options where more than one option can be selected.

<a>www.vendor.example/7/widgets/checkbox||Learn more</a>".GetLocal(),//Create fields that can be marked as selected or not selected. Commonly used to present options where more than one option can be selected. Learn more
            @"Radio Button".GetLocal(),//Radio Button
            @"Radio Button".GetLocal(),//Radio Button
            @"Create fields that can be marked as selected or not selected. Commonly used in a group where only one radio button can be selected at a time. To group radio buttons, right-click and choose Assign Radio Group.

<a>www.vendor.example/7/widgets/radio-button||Learn more</a>".GetLocal(),//Create fields that can be marked as selected or not selected. Commonly used in a group where only one radio button can be selected at a time. To group radio buttons, right-click and choose Assign Radio Group. Learn more
            @"HTML Button".GetLocal(),//HTML Button
            @"Submit".GetLocal(),//Submit
            @"Add classic HTML buttons that are drawn based on the OS and browser.

<a>www.vendor.example/7/widgets/html-button||Learn more</a>".GetLocal(),//Add classic HTML buttons that are drawn based on the OS and browser. Learn more
            @"Menus and Table".GetLocal(),//Menus and Table
            @"Tree".GetLocal(),//Tree
            @"Item 1".GetLocal(),//Item 1
            @"Item 1.1".GetLocal(),//Item 1.1
            @"Item 1.2".GetLocal(),//Item 1.2
            @"Item 1.3".GetLocal(),//Item 1.3
            @"Create a hierarchical list that can be expanded and collapsed.

<a>www.vendor.example/7/widgets/tree||Learn more</a>".GetLocal(),//Create a hierarchical list that can be expanded and collapsed. Learn more
            @"Table".GetLocal(),//Table
            @"Column 1".GetLocal(),//Column 1
            @"Column 2".GetLocal(),//Column 2
            @"Column 3".GetLocal(),//Column 3
            @"Add basic tables to present text in rows and columns. Overlay other widgets as needed. Consider the Repeater widget to create data-driven tables with sorting and filtering.

<a>www.vendor.example/7/widgets/table||Learn more</a>".GetLocal(),//Add basic tables to present text in rows and columns. Overlay other widgets as needed. Consider the Repeater widget to create data-driven tables with sorting and filtering. Learn more
            @"Classic Menu - Horizontal".GetLocal(),//Classic Menu - Horizontal
            @"File".GetLocal(),//File
            @"Edit".GetLocal(),//Edit
            @"View".GetLocal(),//View
            @"Create flyout navigation where the base menu items are organized horizontally.

<a>www.vendor.example/7/widgets/menus||Learn more</a>".GetLocal(),//Create flyout navigation where the base menu items are organized horizontally. Learn more
            @"Classic Menu - Vertical".GetLocal(),//Classic Menu - Vertical
            @"Item 1".GetLocal(),//Item 1
            @"Item 2".GetLocal(),//Item 2
            @"Item 3".GetLocal(),//Item 3
            @"Create flyout navigation where the base menu items are organized vertically.

<a>www.vendor.example/7/widgets/menus||Learn more</a>".GetLocal()//Create flyout navigation where the base menu items are organized vertically. Learn more
        };

    }
}
