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
    public partial class MoonChart : Window
    {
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
    }
}
