using System;
using System.Linq;

namespace Quaratia.Constants
{
    /// <summary>
    /// Used internally
    /// </summary>
    public enum PName
    {
        LOCATION = 101,  // Point number

        SIZE = 105,  // Size number

        PIN_HORIZONTAL = 106,  // horizontal PinType for elements IMAGE or SHAPE
        PIN_VERTICAL = 107,    // vertical PinType for elements IMAGE or SHAPE
        FIXED_HEIGHT = 108,    // fixed height
        FIXED_WIDTH = 109,     // fixed width
        VISIBLE = 110,         // A boolean for visibility
        PLACED = 111,     // A boolean for visibility for render

        // Style properties
        BASE_STYLE = 0,

        FONT_NAME = 1,
        /// <summary>
        /// TYPEFACE through FONT_STRETCH live at 1000 and up, away from FONT_NAME at 1, so they do
        /// not collide with the low style range.
        /// </summary>
        TYPEFACE = 1000,
        FONT_WEIGHT = 1001,
        FONT_STYLE = 1002,
        FONT_STRETCH = 1003,
        FONT_SIZE = 2,             // numeric
        BOLD = 3,                  // A boolean for bold
        ITALIC = 4,                // A boolean for italic
        UNDERLINE = 5,             // A boolean for underline
        FORE_GROUND_FILL = 6,      // color number
        FILL = 7,                  // color number
        BORDER_FILL = 8,           // color number

        /// <summary>
        /// Shared with LSPACE
        /// </summary>
        HORIZONTAL_ALIGNMENT = 9,
        VERTICAL_ALIGNMENT = 10,

        PADDING_LEFT = 11,       // number
        PADDING_TOP = 12,        // number
        PADDING_RIGHT = 13,      // number
        PADDING_BOTTOM = 14,     // number

        BORDER_WIDTH = 15,       // number

        /// <summary>
        /// Shared with LSPACE
        /// </summary>
        LINE_PATTERN = 16,
        /// <summary>
        /// Shared with LSPACE
        /// </summary>
        LINE_ENDS = 17,

        BULLETED_LIST_LEGACY = 18,

        /// <summary>
        /// Shared with LSPACE
        /// </summary>
        NUMBERED_LIST = 19,
        LINE_SPACING = 20,     // number

        /// <summary>
        /// Array of IX styles
        /// </summary>
        IX_STYLES = 21,

        ROTATION = 50,
        TEXT_ROTATION = 51,

        // Styles include horizontal alignment for image, and vertical alignment for image
        HORIZONTAL_ALIGNMENT2 = 22,
        HORIZONTAL_ALIGNMENT3 = 23,
        VERTICAL_ALIGNMENT2 = 24,
        VERTICAL_ALIGNMENT3 = 25,
        PAGE_ALIGNMENT = 26,

        // Central control for on_render event of widgets.
        IMAGE = 27,

        IMAGE_HORIZONTAL_ALIGNMENT = 28,
        IMAGE_VERTICAL_ALIGNMENT = 29,
        IMAGE_REPEAT = 30,

        /// <summary>
        /// Shared with LSPACE
        /// </summary>
        COLOR_STYLE = 31,
        /// <summary>
        /// Shared with LSPACE
        /// </summary>
        SKETCH_FACTOR = 32,

        /// <summary>
        /// Holds the URL to a custom FavIcon, to be placed in the output
        /// </summary>
        FAVICON = 33,

        /// <summary>
        /// Used to position the background image.
        /// </summary>
        IMAGE_ALIGNMENT = 34,

        /// <summary>
        /// Used to position the background image.
        /// </summary>
        BACK_IMAGE = 35,

        // Repeaters properties
        WRAP = 1200,     // Return boolean
        /// <summary>
        /// space-separated list of int
        /// </summary>
        VERTICAL = 1201,
        HORIZONTAL_SPACING = 1202,  // Return value
        VERTICAL_SPACING = 1203,    // Return value
        ITEM_BACK_COLOR = 1204,     // Return value
        ITEM_HAS_ALT_COLOR = 1205,  // Return boolean
        ITEM_ALT_COLOR = 1206,      // Return value
        /// <summary>
        /// 1207 is skipped; reusing it would give a repeater property an id no current member
        /// holds.
        /// </summary>
        ITEMS_PER_PAGE = 1208,     // Return int
        START_PAGE = 1209,         // Return int
        LOAD_LOCAL_DEFAULT = 1210, // Return boolean

        // Css3 properties
        OPACITY = 70,                  // A float for widget opacity
        CORNER_RADIUS = 71,            // SketchyLineStyle
        OUTER_SHADOW = 72,             // OuterShadowStyle
        INNER_SHADOW = 73,             // InnerShadowStyle
        TEXT_SHADOW = 74,              // Text Shadow

        // This is not a style property; it is a runtime variable
        BORDER_VISIBILITY = 80,        // A boolean for border visibility
        CORNER_VISIBILITY = 81,        // A boolean for corners
        IMAGE_FILTER = 90,             // Image filters
        CHARACTER_SPACING = 91,

        /// <summary>
        /// Keep this id when mapping: stored data may still carry 92 and must resolve to this
        /// member.
        /// </summary>
        TEXT_BASELINE = 92,            // Legacy property, will be mapped to VERTICAL_ALIGNMENT for the newer schema

        LETTER_CASE = 93,             // LetterCase
        BUTTON_SIZE = 94,              // ButtonShapeSize

        STRIKETHROUGH = 95,

        MASTER_VIEW = 96,

        // This is not a style property; it is a runtime variable
        BULLETED_LIST = 97,

        /// <summary>
        /// Transition and transform ids start at 1400; they are stored as numbers, so existing
        /// values must never be renumbered.
        /// </summary>
        TRANSITION = 1400,               // An animation for widget transition

        TRANSFORM = 1401,               // Scale, rotate, skew and translate
        TRANSFORM_ORIGIN = 1402,        // the origin around which transform applies

        WIDGET_BLUR = 1403,      // Blur value to transition from/to

        BACKDROP_BLUR = 1404,    // Blur value applied behind

        PAGE_CURSOR = 1405       // Custom shape as mouse pointer
    }
}
