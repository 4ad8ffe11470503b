namespace BraveRel
{
    using BraveRel.Controls;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public class MoonChart : Window, IComponentConnector
    {
        internal MoonChartControl moonControl;
        private bool _contentLoaded;

        public MoonChart()
        {
            this.InitializeComponent();
            if (App.g_ndtFreezeTime.HasValue)
            {
                this.moonControl.FreezeTime = App.g_ndtFreezeTime.Value;
            }
            else
            {
                this.moonControl.FreezeTime = DateTime.UtcNow;
            }
            base.Title = "Current Moon Data for " + this.moonControl.FreezeTime.ToShortDateString();
        }

        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Uri resourceLocator = new Uri("/BraveRel;component/moonchart.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            int num = connectionId;
            if (num == 1)
            {
                this.moonControl = (MoonChartControl) target;
            }
            else
            {
                this._contentLoaded = true;
            }
        }
    }
}
