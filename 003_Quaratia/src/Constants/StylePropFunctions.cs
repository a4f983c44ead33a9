using System.Collections.Generic;

namespace Quaratia.Constants
{
    public static class StylePropFunctions
    {
        /// <summary>
        /// The low 28 bits hold the PName and the top bits hold flags. For example, with FONT_SIZE = 2,
        /// determined and overridden give 2 | 1&lt;&lt;31 | 1&lt;&lt;30. Bits 28 and 29 are unused.
        /// </summary>
        public const int DOA_NAME_NAME = (1 << 28) - 1;
        /// <summary>
        /// Bit 31 is the sign bit, so every determined DOA name is a negative int; for example, a
        /// PName of value 7 with this flag packs to 7 | int.MinValue = -2147483641.
        /// </summary>
        public const int DOA_NAME_DETERMINED = 1 << 31;
        /// <summary>
        /// Bit 30 is independent of bit 31, so both flags can be set at once, and neither disturbs
        /// the low name bits.
        /// </summary>
        public const int DOA_NAME_OVERRIDDEN = 1 << 30;

        /// <summary>
        /// Clears bits 28 to 31, leaving the plain PName; on -2147483641 from the example above, it
        /// returns the PName with value 7. This overload takes an int and returns a PName, while
        /// Name(this PName) returns the display string, so doaName.Name().Name() gives the text.
        /// </summary>
        public static PName Name(this int doaName)
        {
            return (PName)(doaName & DOA_NAME_NAME);
        }
        /// <summary>
        /// Compares the masked bit with the flag itself rather than with zero, which keeps the test
        /// correct even though this flag's value is negative.
        /// </summary>
        public static bool Determined(this int doaName)
        {
            return (doaName & DOA_NAME_DETERMINED) == DOA_NAME_DETERMINED;
        }
        /// <summary>
        /// True when bit 30 is set, whatever the determined flag or the name bits hold.
        /// </summary>
        public static bool Overridden(this int doaName)
        {
            return (doaName & DOA_NAME_OVERRIDDEN) == DOA_NAME_OVERRIDDEN;
        }
        /// <summary>
        /// Reverses the three readers above: the cast keeps the PName's numeric value in the low
        /// bits, and each true argument ORs in its flag. The value is not masked, so Name gives
        /// back the same PName only when that value lies between 0 and DOA_NAME_NAME. With both
        /// flags false, the result is just the PName's own integer value.
        /// </summary>
        public static int ToDOAName(this PName prop, bool determined, bool overridden)
        {
            int rawDOA = (int)prop;
            if (determined) rawDOA |= DOA_NAME_DETERMINED;
            if (overridden) rawDOA |= DOA_NAME_OVERRIDDEN;
            return rawDOA;
        }
        /// <summary>
        /// Each predicate from here on tests equality with one PName member. Where the method name
        /// and the compared member differ, as for STATE_STYLES and CORNER_RADIUS_TOP_LEFT, the
        /// compared member decides the result.
        /// </summary>
        public static bool LOCATION(this PName prop)
        {
            return prop == PName.LOCATION;
        }
        public static bool SIZE(this PName prop)
        {
            return prop == PName.SIZE;
        }
        public static bool VISIBLE(this PName prop)
        {
            return prop == PName.VISIBLE;
        }
        public static bool PLACED(this PName prop)
        {
            return prop == PName.PLACED;
        }
        public static bool BASE_STYLE(this PName prop)
        {
            return prop == PName.BASE_STYLE;
        }
        public static bool FONT_NAME(this PName prop)
        {
            return prop == PName.FONT_NAME;
        }
        public static bool TYPEFACE(this PName prop)
        {
            return prop == PName.TYPEFACE;
        }
        public static bool FONT_WEIGHT(this PName prop)
        {
            return prop == PName.FONT_WEIGHT;
        }
        public static bool FONT_STYLE(this PName prop)
        {
            return prop == PName.FONT_STYLE;
        }
        public static bool FONT_STRETCH(this PName prop)
        {
            return prop == PName.FONT_STRETCH;
        }
        public static bool FONT_SIZE(this PName prop)
        {
            return prop == PName.FONT_SIZE;
        }
        public static bool BOLD(this PName prop)
        {
            return prop == PName.BOLD;
        }
        public static bool ITALIC(this PName prop)
        {
            return prop == PName.ITALIC;
        }
        public static bool UNDERLINE(this PName prop)
        {
            return prop == PName.UNDERLINE;
        }
        public static bool FORE_GROUND_FILL(this PName prop)
        {
            return prop == PName.FORE_GROUND_FILL;
        }
        public static bool FILL(this PName prop)
        {
            return prop == PName.FILL;
        }
        public static bool BORDER_FILL(this PName prop)
        {
            return prop == PName.BORDER_FILL;
        }
        public static bool HORIZONTAL_ALIGNMENT(this PName prop)
        {
            return prop == PName.HORIZONTAL_ALIGNMENT;
        }
        public static bool VERTICAL_ALIGNMENT(this PName prop)
        {
            return prop == PName.VERTICAL_ALIGNMENT;
        }
        public static bool PADDING_LEFT(this PName prop)
        {
            return prop == PName.PADDING_LEFT;
        }
        public static bool PADDING_TOP(this PName prop)
        {
            return prop == PName.PADDING_TOP;
        }
        public static bool PADDING_RIGHT(this PName prop)
        {
            return prop == PName.PADDING_RIGHT;
        }
        public static bool PADDING_BOTTOM(this PName prop)
        {
            return prop == PName.PADDING_BOTTOM;
        }
        public static bool BORDER_WIDTH(this PName prop)
        {
            return prop == PName.BORDER_WIDTH;
        }
        public static bool LINE_PATTERN(this PName prop)
        {
            return prop == PName.LINE_PATTERN;
        }
        public static bool LINE_ENDS(this PName prop)
        {
            return prop == PName.LINE_ENDS;
        }
        public static bool BULLETED_LIST(this PName prop)
        {
            return prop == PName.BULLETED_LIST;
        }
        public static bool NUMBERED_LIST(this PName prop)
        {
            return prop == PName.NUMBERED_LIST;
        }
        public static bool LINE_SPACING(this PName prop)
        {
            return prop == PName.LINE_SPACING;
        }
        public static bool STATE_STYLES(this PName prop)
        {
            // Compares with IX_STYLES, the same member that the name map labels StateStyles.
            return prop == PName.IX_STYLES;
        }
        public static bool ROTATION(this PName prop)
        {
            return prop == PName.ROTATION;
        }
        public static bool PAGE_ALIGNMENT(this PName prop)
        {
            return prop == PName.PAGE_ALIGNMENT;
        }
        public static bool IMAGE(this PName prop)
        {
            return prop == PName.IMAGE;
        }
        public static bool IMAGE_ALIGNMENT(this PName prop)
        {
            return prop == PName.IMAGE_ALIGNMENT;
        }
        public static bool IMAGE_REPEAT(this PName prop)
        {
            return prop == PName.IMAGE_REPEAT;
        }
        public static bool COLOR_STYLE(this PName prop)
        {
            return prop == PName.COLOR_STYLE;
        }
        public static bool SKETCH_FACTOR(this PName prop)
        {
            return prop == PName.SKETCH_FACTOR;
        }
        public static bool FAVICON(this PName prop)
        {
            return prop == PName.FAVICON;
        }
        public static bool WRAP(this PName prop)
        {
            return prop == PName.WRAP;
        }
        public static bool VERTICAL(this PName prop)
        {
            return prop == PName.VERTICAL;
        }
        public static bool HORIZONTAL_SPACING(this PName prop)
        {
            return prop == PName.HORIZONTAL_SPACING;
        }
        public static bool VERTICAL_SPACING(this PName prop)
        {
            return prop == PName.VERTICAL_SPACING;
        }
        public static bool ITEMS_PER_PAGE(this PName prop)
        {
            return prop == PName.ITEMS_PER_PAGE;
        }
        public static bool START_PAGE(this PName prop)
        {
            return prop == PName.START_PAGE;
        }
        public static bool LOAD_LOCAL_DEFAULT(this PName prop)
        {
            return prop == PName.LOAD_LOCAL_DEFAULT;
        }
        public static bool OPACITY(this PName prop)
        {
            return prop == PName.OPACITY;
        }
        public static bool CORNER_RADIUS_TOP_LEFT(this PName prop)
        {
            // True only for PName.CORNER_RADIUS; no separate top-left member is checked.
            return prop == PName.CORNER_RADIUS;
        }
        public static bool OUTER_SHADOW(this PName prop)
        {
            return prop == PName.OUTER_SHADOW;
        }
        public static bool INNER_SHADOW(this PName prop)
        {
            return prop == PName.INNER_SHADOW;
        }
        public static bool TEXT_SHADOW(this PName prop)
        {
            return prop == PName.TEXT_SHADOW;
        }
        public static bool BORDER_VISIBILITY(this PName prop)
        {
            return prop == PName.BORDER_VISIBILITY;
        }
        public static bool CORNER_VISIBILITY(this PName prop)
        {
            return prop == PName.CORNER_VISIBILITY;
        }
        /// <summary>
        /// OPACITY is the only property reported as percentage valued; every other PName returns
        /// false.
        /// </summary>
        public static bool PercentageValued(this PName prop)
        {
            return prop == PName.OPACITY;
        }

        
        #region Prop Name Mapping

        /// <summary>
        /// Public, mutable map from property to display string. It is created with room for 100
        /// entries, so the 60 added by the static constructor fit without the dictionary growing.
        /// </summary>
        public static readonly Dictionary<PName, string> PROP_TO_NAME = new Dictionary<PName, string>(100);
    
        /// <summary>
        /// Runs once, after the field initializer has created PROP_TO_NAME. Because assignment goes
        /// through the indexer, a repeated key would overwrite the earlier string instead of
        /// throwing. Any PName not assigned here has no display name, and Name(PName) throws for
        /// it.
        /// </summary>
        static StylePropFunctions() {
            PROP_TO_NAME[PName.LOCATION] = "Location";
            PROP_TO_NAME[PName.SIZE] = "Size";
            PROP_TO_NAME[PName.VISIBLE] = "Visible";
            PROP_TO_NAME[PName.PLACED] = "Placed";
            PROP_TO_NAME[PName.BASE_STYLE] = "BaseStyle";
            PROP_TO_NAME[PName.FONT_NAME] = "FontName";
            PROP_TO_NAME[PName.TYPEFACE] = "Typeface";
            PROP_TO_NAME[PName.FONT_WEIGHT] = "FontWeight";
            PROP_TO_NAME[PName.FONT_STYLE] = "FontStyle";
            PROP_TO_NAME[PName.FONT_STRETCH] = "FontStretch";
            PROP_TO_NAME[PName.FONT_SIZE] = "FontSize";
            PROP_TO_NAME[PName.BOLD] = "Bold";
            PROP_TO_NAME[PName.ITALIC] = "Italic";
            PROP_TO_NAME[PName.UNDERLINE] = "Underline";
            PROP_TO_NAME[PName.FORE_GROUND_FILL] = "ForeGroundFill";
            PROP_TO_NAME[PName.FILL] = "Fill";
            PROP_TO_NAME[PName.OPACITY] = "Opacity";
            PROP_TO_NAME[PName.CORNER_RADIUS] = "CornerRadius";
            PROP_TO_NAME[PName.BORDER_FILL] = "BorderFill";
            PROP_TO_NAME[PName.HORIZONTAL_ALIGNMENT] = "HorizontalAlignment";
            PROP_TO_NAME[PName.VERTICAL_ALIGNMENT] = "VerticalAlignment";
            PROP_TO_NAME[PName.PADDING_LEFT] = "PaddingLeft";
            PROP_TO_NAME[PName.PADDING_TOP] = "PaddingTop";
            PROP_TO_NAME[PName.PADDING_RIGHT] = "PaddingRight";
            PROP_TO_NAME[PName.PADDING_BOTTOM] = "PaddingBottom";
            PROP_TO_NAME[PName.BORDER_WIDTH] = "BorderWidth";
            PROP_TO_NAME[PName.LINE_PATTERN] = "LinePattern";
            PROP_TO_NAME[PName.LINE_ENDS] = "LineEnds";
            PROP_TO_NAME[PName.BULLETED_LIST] = "BulletedList";
            PROP_TO_NAME[PName.NUMBERED_LIST] = "NumberedList";
            PROP_TO_NAME[PName.LINE_SPACING] = "LineSpacing";
            // IX_STYLES is shown as StateStyles, matching the STATE_STYLES predicate rather than
            // the member's own name.
            PROP_TO_NAME[PName.IX_STYLES] = "StateStyles";
            PROP_TO_NAME[PName.ROTATION] = "Rotation";
            PROP_TO_NAME[PName.TEXT_ROTATION] = "TextRotation";
            PROP_TO_NAME[PName.PAGE_ALIGNMENT] = "PageAlignment";
            PROP_TO_NAME[PName.IMAGE] = "Image";
            PROP_TO_NAME[PName.BACK_IMAGE] = "BackImage";
            PROP_TO_NAME[PName.IMAGE_ALIGNMENT] = "ImageAlignment";
            PROP_TO_NAME[PName.IMAGE_REPEAT] = "ImageRepeat";
            PROP_TO_NAME[PName.FAVICON] = "Favicon";
            PROP_TO_NAME[PName.COLOR_STYLE] = "ColorStyle";
            PROP_TO_NAME[PName.SKETCH_FACTOR] = "SketchFactor";
            PROP_TO_NAME[PName.OUTER_SHADOW] = "OuterShadow";
            PROP_TO_NAME[PName.TEXT_SHADOW] = "TextShadow";
            PROP_TO_NAME[PName.INNER_SHADOW] = "InnerShadow";
            PROP_TO_NAME[PName.BORDER_VISIBILITY] = "BorderVisibility";
            PROP_TO_NAME[PName.CORNER_VISIBILITY] = "CornerVisibility";
            PROP_TO_NAME[PName.IMAGE_FILTER] = "ImageFilter";
            PROP_TO_NAME[PName.BUTTON_SIZE] = "ButtonSize";
            PROP_TO_NAME[PName.CHARACTER_SPACING] = "CharacterSpacing";
            PROP_TO_NAME[PName.TEXT_BASELINE] = "TextBaseline";
            PROP_TO_NAME[PName.LETTER_CASE] = "LetterCase";
            PROP_TO_NAME[PName.STRIKETHROUGH] = "Strikethrough";
            // MASTER_VIEW is shown as ViewOverride, so the display string does not follow the
            // member name here either.
            PROP_TO_NAME[PName.MASTER_VIEW] = "ViewOverride";
            PROP_TO_NAME[PName.TRANSITION] = "Transition";
            PROP_TO_NAME[PName.TRANSFORM] = "Transform";
            PROP_TO_NAME[PName.TRANSFORM_ORIGIN] = "TransformOrigin";
            PROP_TO_NAME[PName.WIDGET_BLUR] = "WidgetBlur";
            PROP_TO_NAME[PName.BACKDROP_BLUR] = "BackdropBlur";
            PROP_TO_NAME[PName.PAGE_CURSOR] = "PageCursor";
        }

        /// <summary>
        /// Looks the property up with the dictionary indexer, so a PName missing from PROP_TO_NAME
        /// throws KeyNotFoundException instead of returning null or a default string.
        /// </summary>
        public static string Name(this PName prop)
        {
            return PROP_TO_NAME[prop];
        }
        #endregion

        /// <summary>
        /// Maps false to FALSE and true to TRUE. This conversion never yields IGNORE, so any value
        /// made here makes Use return true.
        /// </summary>
        public static BoolOverride ToOverride(this bool value)
        {
            if (!value) return BoolOverride.FALSE;
            return BoolOverride.TRUE;
        }
        /// <summary>
        /// IGNORE is the third state, which Use treats as not set; True and False both return false
        /// for it.
        /// </summary>
        public static bool Ignore(this BoolOverride value)
        {
            return value == BoolOverride.IGNORE;
        }
        public static bool True(this BoolOverride value)
        {
            return value == BoolOverride.TRUE;
        }
        public static bool False(this BoolOverride value)
        {
            return value == BoolOverride.FALSE;
        }
        /// <summary>
        /// Covers the two ways an override can be absent: null gives false, IGNORE gives false, and
        /// TRUE or FALSE give true. After it returns true, Value can be read without throwing.
        /// </summary>
        public static bool Use(this BoolOverride? value)
        {
            // HasValue is tested first, and && short-circuits, so Value is never read on a null
            // input.
            return value.HasValue && !value.Value.Ignore();
        }
    }
}
