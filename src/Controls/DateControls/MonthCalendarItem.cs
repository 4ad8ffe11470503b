/*
 * List box item for the month calendar with its own default style that ignores right mouse button
 * presses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BraveRel.Controls.DateControls
{
    public class MonthCalendarItem : ListBoxItem
    {
        static MonthCalendarItem()
        {
            // Theme styles are matched by this type, not by ListBoxItem.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendarItem),
                new FrameworkPropertyMetadata(typeof(MonthCalendarItem)));
        }

        /// <summary>
        /// Not calling the base method skips ListBoxItem's own right-button handling.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
