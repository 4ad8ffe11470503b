using System.Windows.Controls;
using System.Windows;

namespace BraveRel.Controls.DateControls
{
    public class MonthCalendarContainer : ListBox
    {
        /// <summary>
        /// Ensures the cal is its own container - IsItemItsOwnContainerOverride
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are MonthCalendarItem are shown directly, without a wrapper.
            return (item is MonthCalendarItem);
        }

        /// <summary>
        /// GetContainerForItemOverride
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Any other item gets a new MonthCalendarItem as its container.
            return new MonthCalendarItem();
        }
    }//end MonthCalendarContainer
}//end namespace
