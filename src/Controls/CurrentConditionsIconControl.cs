/*
 * Declares a lookless WPF control whose look comes entirely from a style, with one styleable
 * number, ShadowDepth, that defaults to 15.0 and can be set, bound or animated through its
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraveRel.Controls
{
    /// <summary>
    /// Lookless control; its template comes from the default style keyed on this type.
    /// </summary>
    public class CurrentConditionsIconControl : Control
    {
        #region Constructor

        static CurrentConditionsIconControl()
        {
            // Overriding the default style key makes WPF apply the style keyed on this type rather
            // than the base Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CurrentConditionsIconControl), new FrameworkPropertyMetadata(typeof(CurrentConditionsIconControl)));
        }

        #endregion

        #region Depedency properties

        public static readonly DependencyProperty ShadowDepthProperty = DependencyProperty.Register("ShadowDepth", typeof(double), typeof(CurrentConditionsIconControl), new UIPropertyMetadata(15.0));
        
        #endregion        

        #region Public properties

        public double ShadowDepth
        {
            get { return (double)GetValue(ShadowDepthProperty); }
            set { SetValue(ShadowDepthProperty, value); }
        }
        

        #endregion
    }
}
