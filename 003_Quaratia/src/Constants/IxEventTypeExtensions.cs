/*
 * Sorts interaction event types into categories such as mouse, key, input, mobile, panel, repeater
 * and page by checking whether the value falls in an inclusive range of the enum's underlying
 * values. Each check depends on the members of a category being declared next to each other in
 * IxEventType, so a member declared outside its category's bounds drops out of that category
 * without any error.
 */
namespace Quaratia.Constants
{
    public static class IxEventTypeExtensions
    {
        #region Event categories

        public static bool Mouse(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnClick, IxEventType.OnMouseUp);
        }
        public static bool Key(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnKeyDown, IxEventType.OnKeyUp);
        }
        public static bool Input(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnFocus, IxEventType.OnErrorRemoved);
        }
        public static bool Mobile(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnSwipeLeft, IxEventType.OnSwipeDown);
        }
        public static bool Panel(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnDragStart, IxEventType.OnRotate);
        }
        public static bool Repeater(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnLoad, IxEventType.OnBeforeItemLoad);
        }
        public static bool Master(this IxEventType e)
        {
            return e == IxEventType.Raised;
        }
        public static bool Page(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnPageLoad, IxEventType.OnScrollUp);
        }
        public static bool SyntheticMouse(this IxEventType e)
        {
            return IsBetween(e, IxEventType.OnMouseHover, IxEventType.OnLongClick);
        }
        #endregion

        /// <summary>
        /// Both bounds are inclusive. A lower bound above the upper bound makes the check return
        /// false for every value.
        /// </summary>
        private static bool IsBetween(this IxEventType e, IxEventType lowerBound, IxEventType higherBound)
        {
            return lowerBound <= e && e <= higherBound;
        }

        /// <summary>
        /// OnBeforeItemLoad is also the upper bound of the Repeater range, so a hidden event still
        /// counts as a repeater event.
        /// </summary>
        public static bool IsHidden(this IxEventType e)
        {
            return e == IxEventType.OnBeforeItemLoad;
        }
    }
}
