/*
 * Hands out two shared boxed bool objects, so boxing true or false again allocates nothing new.
 */
namespace BraveRel.Controls.DateControls
{
    static class BooleanBoxes
    {
        internal static readonly object TrueBox = true;
        internal static readonly object FalseBox = false;

        internal static object Box(bool value)
        {
            if (value)
            {
                return TrueBox;
            }

            return FalseBox;
        }
    }
}
