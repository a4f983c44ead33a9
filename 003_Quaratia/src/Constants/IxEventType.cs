namespace Quaratia.Constants
{
    ///<summary>
    /// Used internally.
    ///</summary>

    public enum IxEventType
    {
        /// <summary>
        /// Zero is reserved for Error, so a default-initialised or unparsed value never reads as a
        /// real event.
        /// </summary>
        Error = 0,

        // Input Events (range: 0x0010 -> 0x00FF)

        // Mouse input events
        OnClick = 0x0010,
        OnDoubleClick = 0x0011,
        OnMouseOver = 0x0012,
        OnMouseMove = 0x0013,
        OnMouseOut = 0x0014,
        OnMouseDown = 0x0015,
        OnMouseUp = 0x0016,

        // Keyboard input events
        OnKeyDown = 0x0020,
        OnKeyUp = 0x0021,

        // Focus input events
        OnFocus = 0x0030,
        OnLostFocus = 0x0031,

        // Other input events
        OnTextChange = 0x0032,
        OnSelectionChange = 0x0033,
        OnSelectedChange = 0x0034,
        OnSelect = 0x0035,
        OnUnselect = 0x0036,
        OnErrorSet = 0x0037,
        OnErrorRemoved = 0x0038,

        // Touch Events
        OnSwipeLeft = 0x0100,
        OnSwipeRight = 0x0101,
        OnSwipeUp = 0x0102,
        OnSwipeDown = 0x0103,


        // Drag and Move Events
        OnDragStart = 0x0110,
        OnDrag = 0x0111,
        OnDragDrop = 0x0112,
        OnMove = 0x0113,

        OnShow = 0x0114,
        OnHide = 0x0115,

        // Dynamic panel event
        OnPanelStateChange = 0x0116,

        // Widget transform events
        OnRotate = 0x0117, // Only for mobile devices now, but not restricted to.

        // Node Events (range: 0x0120 -> 0x0200)

        // Item Events
        OnLoad = 0x0120,
        OnItemLoad = 0x0121,
        OnItemResize = 0x0122,
        /// <summary>
        /// Written as 0x123 without leading zeros; it is still 0x0123, next after OnItemResize.
        /// </summary>
        OnBeforeItemLoad = 0x123,

        // Widget event
        Raised = 0x0130,

        // Page Events
        OnPageLoad = 0x0140,
        OnResize = 0x0141,
        OnScroll = 0x0142,

        // Just for iOS device now
        OnContextMenu = 0x0143,

        // Just for Android device now
        OnScrollDown = 0x0144,
        OnScrollUp = 0x0145,

        // Custom gesture detection events
        OnMouseHover = 0x0150,
        OnLongClick = 0x0151,
        OnAdaptiveViewChange = 0x0152,
        // Variable Events (range: 0x0160 -> 0x0200)
        Variable = 0x0160
    }
}
