using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace BraveRel.Controls.DateControls
{
    static class DatePickerHelper
    {
        /// <summary>
        /// Returns true if reference is node itself or any ancestor of it. A null node returns
        /// false.
        /// </summary>
        internal static bool IsDescendant(Visual reference, Visual node)
        {
            bool found = false;
            Visual current = node;
            while (current != null)
            {
                if (current == reference)
                {
                    found = true;
                    break;
                }

                // We need to also consider popups as part of
                // visual tree even though they do not exist in visual
                // tree. This is so that a click on the items inside the
                // drop down does not result in dismissing the popup.
                FrameworkElement fe = current as FrameworkElement;
                Visual newCurrent = null;

                if (fe != null)
                {
                    // The logical parent is tried first because it links popup content back to its
                    // owner. The visual parent is the fallback.
                    newCurrent = fe.Parent as Visual;
                }

                if (newCurrent != null)
                {
                    current = newCurrent;
                }
                else
                {
                    // A parent that is not a Visual ends the walk with false.
                    current = VisualTreeHelper.GetParent(current) as Visual;
                }
            }

            return found;
        }
    }
}
