/*
 * A WPF Button that draws a map site label: a symbol grid, the label text and an optional sub-text
 * line, styled from a SiteLabelStyle and filled from SiteLabelSettings. Setting SiteLabelSettings
 * looks up the named style and assigns MasterStyle, whose change callback loads the button style,
 * symbol template and fonts from resources. Each measure pass rebuilds the sub-text, begins any
 * look-at-me storyboards and records the symbol and text sizes in IconBounds and TextBounds, which
 * arrangement then uses to place template parts. Setting DateTime refreshes the AstroTime tooltip
 * and, when weather data is missing or stale, fades the weather icon and starts a one-second timer
 * that reloads conditions by label ID. NonMap hands measure and arrange back to Button.
 */
namespace BraveRel.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    

    using BraveRel;
    using BraveRel.ProjectionEngine;
    using BraveRel.SpaceTime;
    using BraveRel.Tools;
    

    public class SiteLabelButton : Button
    {
        /// <summary>
        /// The sub-text block that AddSubText last put into stackContent, kept so the next call can
        /// remove it first and so MeasureOverride can size it.
        /// </summary>
        private TextBlock m_tbSubText = null;

        /// <summary>
        /// MeasureOverride writes only Width and Height of these two rectangles; X and Y stay as
        /// last set through IconBounds and TextBounds. ArrangeOverride places gridSymbol and
        /// canvasContent in them.
        /// </summary>
        private Rect m_rectIconBounds = new Rect(0.0, 0.0, 0.0, 0.0);
        private Rect m_rectTextBounds = new Rect(0.0, 0.0, 0.0, 0.0);
        private Vector m_vectorPos = new Vector(0.0, 0.0);
        /// <summary>
        /// Replaced only when ApplyMasterStyle builds fallback settings: the style's TextOffset for
        /// text labels, 0 for symbol-only labels.
        /// </summary>
        private double m_fTextOffset = 9.0;
        /// <summary>
        /// Divides the main and sub-text font sizes, so values below 1 enlarge the text: with 0.5 a
        /// 12 point style becomes 24.
        /// </summary>
        private double m_fZoomFactor = 1.0;
        /// <summary>
        /// Created on the first fade-out and reused afterwards; each tick disables it, so it fires
        /// once per FadeOutCurrentConditions call.
        /// </summary>
        private DispatcherTimer m_timerLoadWeatherAfterFadeOut = null;

        private AstroTime m_astroTime;
        private double m_fLogicalX;
        private double m_fLogicalY;
        private bool m_bPositioned;
        private bool m_bOverlaps;
        /// <summary>
        /// When true, MeasureOverride stretches the content and symbol grids horizontally according
        /// to the label's latitude.
        /// </summary>
        private bool m_bGlobeScale;
        /// <summary>
        /// Stops the fade-in for missing conditions from restarting on every DateTime set; cleared
        /// once conditions are loaded.
        /// </summary>
        private bool m_bNullSetAlready;

        public AstroTime AstroTime
        {
            get
            {
                return m_astroTime;
            }
            set
            {
                m_astroTime = value;
            }
        }


        public double LogicalX
        {
            get
            {
                return m_fLogicalX;
            }
            set
            {
                m_fLogicalX = value;
            }
        }

        public double LogicalY
        {
            get
            {
                return m_fLogicalY;
            }
            set
            {
                m_fLogicalY = value;
            }
        }

        public Rect IconBounds
        {
            get
            {
                return m_rectIconBounds;
            }
            set
            {
                m_rectIconBounds = value;
            }
        }

        public Rect TextBounds
        {
            get
            {
                return m_rectTextBounds;
            }
            set
            {
                m_rectTextBounds = value;
            }
        }


        public Vector PositionVector
        {
            get
            {
                return m_vectorPos;
            }
            set
            {
                m_vectorPos = value;
            }
        }


        public bool IsPositioned
        {
            get
            {
                return m_bPositioned;
            }
            set
            {
                m_bPositioned = value;
            }
        }


        public bool Overlaps
        {
            get
            {
                return m_bOverlaps;
            }
            set
            {
                m_bOverlaps = value;
            }
        }

        public double TextOffset
        {
            get
            {
                return m_fTextOffset;
            }
            set
            {
                m_fTextOffset = value;
            }
        }



        public bool GlobeScale
        {
            get
            {
                return m_bGlobeScale;
            }
            set
            {
                m_bGlobeScale = value;
            }
        }

        public double ZoomFactor
        {
            get
            {
                return m_fZoomFactor;
            }
            set
            {
                m_fZoomFactor = value;
            }
        }

        /// <summary>
        /// When true, ApplyMasterStyle leaves Content and SubText alone, so values given in markup
        /// survive a style change.
        /// </summary>
        public bool SetTextInXaml
        {
            get { return (bool)GetValue(SetTextInXamlProperty); }
            set { SetValue(SetTextInXamlProperty, value); }
        }

        public static readonly DependencyProperty SetTextInXamlProperty =
            DependencyProperty.Register("SetTextInXaml", typeof(bool), typeof(SiteLabelButton),
                                        new UIPropertyMetadata(false));


        public ControlTemplate SiteLabelSymbolTemplate
        {
            get { return (ControlTemplate)GetValue(SiteLabelSymbolTemplateProperty); }
            set { SetValue(SiteLabelSymbolTemplateProperty, value); }
        }

        public static readonly DependencyProperty SiteLabelSymbolTemplateProperty =
            DependencyProperty.Register("SiteLabelSymbolTemplate", typeof(ControlTemplate), typeof(SiteLabelButton),
                                        new UIPropertyMetadata(null));


        public bool NonMap
        {
            get { return (bool)GetValue(NonMapProperty); }
            set 
            { 
                SetValue(NonMapProperty, value); 
            }
        }

        private static void OnNonMapChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SiteLabelButton slb = obj as SiteLabelButton;
            slb.RemoveHoverStyles();
        }

        /// <summary>
        /// AffectsArrange makes a change rerun arrangement, and a true value sends both layout
        /// overrides to Button's own logic.
        /// </summary>
        public static readonly DependencyProperty NonMapProperty =
            DependencyProperty.Register("NonMap", typeof(bool), typeof(SiteLabelButton),
                                        new FrameworkPropertyMetadata(
                                            false,
                                            FrameworkPropertyMetadataOptions.AffectsArrange,
                                            new PropertyChangedCallback(OnNonMapChanged))
                                        );

        public DateTime DateTime
        {
            get { return (DateTime)GetValue(DateTimeProperty); }

            // The weather and tooltip work below runs only when the value goes through this CLR
            // setter; a binding or a direct SetValue changes the property without it.
            set
            {
                SetValue(DateTimeProperty, value);

                if (TimeZoneVersion.g_bWeatherUnlocked)
                {
                    // Stale means the current UTC time is past LastWeatherUpdate plus
                    // g_nWeatherUpdateSeconds: with 600 seconds, an update made 601 seconds ago
                    // triggers the fade, one made 599 seconds ago does not. Missing conditions
                    // count as stale too.
                    if (CurrentConditions == null || DateTime.UtcNow.Ticks > CurrentConditions.LastWeatherUpdate.Ticks + TimeSpan.FromSeconds((double)SpaceTimeManager.g_nWeatherUpdateSeconds).Ticks)
                        FadeOutCurrentConditions();
                }

                if (AstroTime != null)
                {
                    // The AstroTime is created in OnSiteLabelSettingsChanged when the label has
                    // clock settings. The tooltip is replaced on every set with its local time.
                    AstroTime.DT = value;
                    this.ToolTip = AstroTime.LocalTime.ToLongTimeString();
                }

            }
        }

        /// <summary>
        /// The default is read once, when the property is registered, so every instance starts with
        /// that same moment.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register(
                "DateTime",
                typeof(DateTime),
                typeof(SiteLabelButton),
                new UIPropertyMetadata(DateTime.Now));

        public WeatherDocument CurrentConditions
        {
            get { return (WeatherDocument)GetValue(CurrentConditionsProperty); }

            set
            {
                SetValue(CurrentConditionsProperty, value);
            }
        }

        /// <summary>
        /// Finds the icon two template levels down: symbolControl in this button's template, then
        /// CurrentConditionsIcon in that control's template. If either is missing nothing animates.
        /// The one-second fade-in runs only for a set condition; NotSet leaves the opacity as it
        /// is.
        /// </summary>
        private static void OnCurrentConditionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SiteLabelButton slb = obj as SiteLabelButton;

            if (slb.CurrentConditions != null)
            {
                CurrentConditionsIconControl ccic = null;
                SymbolContentControl scc = (SymbolContentControl)slb.Template.FindName("symbolControl", slb);

                if (scc != null)
                {
                    ccic = (CurrentConditionsIconControl)scc.Template.FindName("CurrentConditionsIcon", scc);
                }

                if (ccic != null)
                {
                    if (slb.CurrentConditions.CurrentCondition != WeatherDocument.WeatherCondition.NotSet)
                    {
                        DoubleAnimation da = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(1.0));
                        ccic.BeginAnimation(OpacityProperty, da);
                    }
                }
            }
        }

        public static readonly DependencyProperty CurrentConditionsProperty =
            DependencyProperty.Register("CurrentConditions", typeof(WeatherDocument), typeof(SiteLabelButton),
                                        new FrameworkPropertyMetadata(null,
                                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                                            FrameworkPropertyMetadataOptions.AffectsArrange,
                                            new PropertyChangedCallback(OnCurrentConditionsChanged))
                                        );

        private void FadeOutCurrentConditions()
        {
            SymbolContentControl scc = (SymbolContentControl)Template.FindName("symbolControl", this);

            /* Weather currently opaque - set to 0.0 */

            if (scc != null)
            {
                CurrentConditionsIconControl ccic = (CurrentConditionsIconControl)scc.Template.FindName("CurrentConditionsIcon", scc);
                if (ccic != null)
                {
                    // With no conditions yet, the icon is faded in instead, and only once until a
                    // load succeeds, because every stale DateTime set calls this method.
                    if (CurrentConditions == null)
                    {
                        if (!m_bNullSetAlready)
                        {
                            DoubleAnimation da = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(0.75));
                            ccic.BeginAnimation(OpacityProperty, da);
                            m_bNullSetAlready = true;
                        }
                    }

                    if (CurrentConditions != null)
                    {
                        // Only a fully opaque icon fades out; one already at 0 or partly faded is
                        // left as it is.
                        if (ccic.Opacity == 1.0 /* opaque */)
                        {
                            DoubleAnimation da = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.75));
                            ccic.BeginAnimation(OpacityProperty, da);
                        }
                    }
                }
            }

            // The reload waits one second, which is longer than the 0.75 second fade.
            if (m_timerLoadWeatherAfterFadeOut == null)
            {
                m_timerLoadWeatherAfterFadeOut = new DispatcherTimer();
                m_timerLoadWeatherAfterFadeOut.Interval = TimeSpan.FromSeconds(1.0);
                m_timerLoadWeatherAfterFadeOut.Tick += new EventHandler(m_timerLoadWeatherAfterFadeOut_Tick);
            }

            m_timerLoadWeatherAfterFadeOut.IsEnabled = true;
        }

        void m_timerLoadWeatherAfterFadeOut_Tick(object sender, EventArgs e)
        {
            // Disabling first keeps the timer from ticking again before the next fade-out
            // re-enables it.
            m_timerLoadWeatherAfterFadeOut.IsEnabled = false;
            WeatherDocument wd = App.g_AESpaceTimeData.GetWeatherConditionsByLabelID(SiteLabelSettings.LabelID);

            // New conditions are taken only when Status is OK and they are still inside the update
            // window. Otherwise CurrentConditions is left unchanged, and the next DateTime set
            // finds it missing or stale and starts the cycle again.
            if (wd != null && wd.Status == "OK")
            {
                if (DateTime.UtcNow.Ticks <= wd.LastWeatherUpdate.Ticks + TimeSpan.FromSeconds((double)SpaceTimeManager.g_nWeatherUpdateSeconds).Ticks)
                {
                    CurrentConditions = wd;
                    // Re-arms the one-time fade-in for a later time when conditions are missing.
                    m_bNullSetAlready = false;
                }
            }
        }

        protected void RemoveHoverStyles()
        {/*  defunct  */}

        public bool SymbolOnly
        {
            get { return (bool)GetValue(SymbolOnlyProperty); }
            set 
            { 
                SetValue(SymbolOnlyProperty, value); 
            }
        }

        public static readonly DependencyProperty SymbolOnlyProperty =
            DependencyProperty.Register("SymbolOnly", typeof(bool), typeof(SiteLabelButton),
                                        new FrameworkPropertyMetadata(false)
                                        );



        public SiteLabelStyle MasterStyle
        {
            get { return (SiteLabelStyle)GetValue(MasterStyleProperty); }
            set { SetValue(MasterStyleProperty, value); }
        }

        private static void OnMasterStyleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SiteLabelButton slb = obj as SiteLabelButton;
            slb.ApplyMasterStyle();
        }

        protected void ApplyMasterStyle()
        {
            SiteLabelSettings sls = (SiteLabelSettings)GetValue(SiteLabelSettingsProperty);
            SiteLabelStyle ss = (SiteLabelStyle)GetValue(MasterStyleProperty);

            // Fallback settings are built when none exist, or when the current ones have an empty
            // LabelID and a style is set. Their text comes from the style name: a style named Bold
            // gives "Bold style" with "Sub text" beneath it.
            if (sls == null || (sls.LabelID == Guid.Empty && ss != null))
            {
                sls = new SiteLabelSettings();

                if ((bool)GetValue(SymbolOnlyProperty) == false)
                {
                    sls.SiteLabel = ss.StyleDisplayName + " style";
                    sls.SubTextLabel = "Sub text";
                    TextOffset = ss.TextOffset;
                }
                else
                {
                    sls.SiteLabel = "";
                    sls.SubTextLabel = "";
                    TextOffset = 0.0;
                }

                sls.LabelPosition = SiteLabelSettings.SiteLabelPosition.LowerRight;
                // These settings live only in this local variable and are never stored in
                // SiteLabelSettings, so the property keeps its empty LabelID and each call builds
                // them again.
                sls.LabelID = System.Guid.NewGuid();
                sls.ArbitraryLabel = true;
                sls.SiteLabelStyleDisplayName = ss.StyleDisplayName;
            }

            if (ss != null)
            {
                // Clearing both first means that even reassigning the same resources is a real
                // value change, so the template is applied again.
                SiteLabelSymbolTemplate = null;
                this.Style = null;
                ss.ZoomFactor = this.ZoomFactor;

                // FindResource throws if the name is not found in the resources in scope.
                SiteLabelSymbolTemplate = (ControlTemplate)FindResource(ss.SymbolTemplateName);

                if ((bool)GetValue(SymbolOnlyProperty) == false)
                {
                    this.Style = (Style)FindResource(ss.ButtonTemplateName);
                }
                else
                {
                    // Symbol-only labels use the button style whose name is ButtonTemplateName
                    // followed by "Symbol", so a style named X becomes XSymbol.
                    this.Style = (Style)FindResource(ss.ButtonTemplateName + "Symbol");
                }

                this.FontFamily = new FontFamily(ss.FontFamily);
                // A style size of 14 with zoom 2 gives 7, which keeps the label the same size on
                // screen when its container is scaled up by that zoom.
                this.FontSize = ss.FontSize / this.m_fZoomFactor;
                this.FontStretch = ss.FontStretch;
                this.FontStyle = ss.FontStyle;
                this.FontWeight = ss.FontWeight;
                this.Foreground = ss.Foreground;

                if ((bool)GetValue(SetTextInXamlProperty) == false)
                {
                    // The text comes from the fallback settings built above or, when those were
                    // not needed, from the current SiteLabelSettings.
                    this.Content = sls.SiteLabel;
                    SubText = sls.SubTextLabel;
                }


            }

        }

        /// <summary>
        /// This default SiteLabelStyle instance is created once at registration and is the same
        /// object for every button that never sets MasterStyle.
        /// </summary>
        public static readonly DependencyProperty MasterStyleProperty =
            DependencyProperty.Register("MasterStyle", typeof(SiteLabelStyle), typeof(SiteLabelButton),
                                        new FrameworkPropertyMetadata(
                                            new SiteLabelStyle(),
                                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                                            FrameworkPropertyMetadataOptions.AffectsArrange,
                                            new PropertyChangedCallback(OnMasterStyleChanged))
                                        );



        public SiteLabelSettings SiteLabelSettings
        {
            get { return (SiteLabelSettings)GetValue(SiteLabelSettingsProperty); }
            set { SetValue(SiteLabelSettingsProperty, value); }
        }

        /// <summary>
        /// Setting null returns here after ApplySiteLabelSettings ignores it.
        /// </summary>
        private static void OnSiteLabelSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            SiteLabelButton slb = obj as SiteLabelButton;
            slb.ApplySiteLabelSettings((SiteLabelSettings)args.NewValue);

            if (args.NewValue == null)
                return;

            // Only labels with clock settings get an AstroTime, built for the clock's city at the
            // current UTC time; without clock settings any earlier AstroTime is kept.
            ClockSettings cs = App.g_AESpaceTimeData.GetClockSettingsByLabelID(((SiteLabelSettings)args.NewValue).LabelID);

            if (cs != null)
            {
                slb.AstroTime = new AstroTime(cs.City, DateTime.UtcNow);
            }
        }

        public void ApplySiteLabelSettings(SiteLabelSettings sls)
        {
            if (sls != null)
            {
                // Assigning a different style runs OnMasterStyleChanged, which reloads fonts and
                // templates and, unless SetTextInXaml is true, already sets Content and SubText.
                // The next two lines set them again in every case.
                MasterStyle = SiteLabelStyles.GetNamedSiteLabelStyle(sls.SiteLabelStyleDisplayName);
                this.Content = sls.SiteLabel;
                SubText = sls.SubTextLabel;
            }
        }

        public static readonly DependencyProperty SiteLabelSettingsProperty =
            DependencyProperty.Register("SiteLabelSettings", typeof(SiteLabelSettings), typeof(SiteLabelButton),
                                        new FrameworkPropertyMetadata(new SiteLabelSettings(),
                                            FrameworkPropertyMetadataOptions.AffectsMeasure |
                                            FrameworkPropertyMetadataOptions.AffectsArrange,
                                            new PropertyChangedCallback(OnSiteLabelSettingsChanged))
                                        );

        public string SubText
        {
            get { return (string)GetValue(SubTextProperty); }
            set { SetValue(SubTextProperty, value); }
        }

        private static void OnSubTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Replaces rather than stacks: any previous sub-text block is removed before a new one,
        /// styled from SubLabelStyle, is appended to stackContent. Because CheckForSubText calls
        /// this on every measure pass, a new TextBlock is created each time. Without stackContent
        /// or a style nothing changes.
        /// </summary>
        protected void AddSubText(string strSubText)
        {
            StackPanel sp = (StackPanel)Template.FindName("stackContent", this);
            SiteLabelStyle ss = (SiteLabelStyle)GetValue(MasterStyleProperty);

            if (sp != null && ss != null)
            {
                if (m_tbSubText != null)
                {
                    sp.Children.Remove(m_tbSubText);
                    m_tbSubText = null;
                }

                m_tbSubText = new TextBlock();
                m_tbSubText.FontFamily = new FontFamily(ss.SubLabelStyle.FontFamily);
                m_tbSubText.FontSize = ss.SubLabelStyle.FontSize / this.m_fZoomFactor;
                m_tbSubText.FontStretch = ss.SubLabelStyle.FontStretch;
                m_tbSubText.FontStyle = ss.SubLabelStyle.FontStyle;
                m_tbSubText.FontWeight = ss.SubLabelStyle.FontWeight;
                m_tbSubText.Foreground = ss.SubLabelStyle.Foreground;
                m_tbSubText.TextDecorations = ss.SubLabelStyle.TextDecorations;
                m_tbSubText.Text = strSubText;

                sp.Children.Add(m_tbSubText);
            }


        }

        public static readonly DependencyProperty SubTextProperty =
            DependencyProperty.Register("SubText", typeof(string), typeof(SiteLabelButton),
                                        new FrameworkPropertyMetadata("",
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                      FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                      new PropertyChangedCallback(OnSubTextChanged))
                                        );

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the theme style keyed by this type instead
        /// of Button's.
        /// </summary>
        static SiteLabelButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SiteLabelButton),
                new FrameworkPropertyMetadata(typeof(SiteLabelButton)));

        }

        protected void CheckForSubText()
        {
            string sub = (string)GetValue(SubTextProperty);
            // A null or empty sub-text adds nothing, and it also leaves any block added earlier in
            // place.
            if (sub != null && sub.Length > 0)
            {
                AddSubText(sub);
            }
        }

        /// <summary>
        /// Runs from MeasureOverride, so the pulse, flash and blink storyboards restart on every
        /// layout pass. Text and symbol effects are chosen separately, and each needs both its
        /// storyboard and stackContent to exist. The storyboards are parts of the template and
        /// are begun in it, so their target names resolve there.
        /// </summary>
        protected void ActivateLookAtMe()
        {
            SiteLabelStyle sls = (SiteLabelStyle)GetValue(MasterStyleProperty);

            if (sls != null)
            {

                // Text and symbol effects are checked independently: text Pulse with symbol Blink
                // begins sbTextPulse and sbGridBlink.
                if (sls.LAMESymbol != SiteLabelStyle.LookAtMeEffect.None ||
                    sls.LAMEText != SiteLabelStyle.LookAtMeEffect.None)
                {
                    StackPanel sp = (StackPanel)Template.FindName("stackContent", this);

                    if (sls.LAMEText == SiteLabelStyle.LookAtMeEffect.Pulse)
                    {
                        Storyboard sb = (Storyboard)Template.FindName("sbTextPulse", this);

                        if (sb != null && sp != null)
                            sb.Begin(this, Template);
                    }

                    if (sls.LAMESymbol == SiteLabelStyle.LookAtMeEffect.Pulse)
                    {
                        Storyboard sb = (Storyboard)Template.FindName("sbGridPulse", this);

                        if (sb != null && sp != null)
                            sb.Begin(this, Template);
                    }

                    if (sls.LAMEText == SiteLabelStyle.LookAtMeEffect.Flash)
                    {
                        Storyboard sb = (Storyboard)Template.FindName("sbTextFlash", this);

                        if (sb != null && sp != null)
                            sb.Begin(this, Template);
                    }

                    if (sls.LAMESymbol == SiteLabelStyle.LookAtMeEffect.Flash)
                    {
                        Storyboard sb = (Storyboard)Template.FindName("sbGridFlash", this);

                        if (sb != null && sp != null)
                            sb.Begin(this, Template);
                    }

                    if (sls.LAMEText == SiteLabelStyle.LookAtMeEffect.Blink)
                    {
                        Storyboard sb = (Storyboard)Template.FindName("sbTextBlink", this);

                        if (sb != null && sp != null)
                            sb.Begin(this, Template);
                    }

                    if (sls.LAMESymbol == SiteLabelStyle.LookAtMeEffect.Blink)
                    {
                        Storyboard sb = (Storyboard)Template.FindName("sbGridBlink", this);

                        if (sb != null && sp != null)
                            sb.Begin(this, Template);
                    }
                }

            }

        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Sub-text and effects are refreshed before the NonMap check, so they run in both
            // layout modes.
            CheckForSubText();
            ActivateLookAtMe();

            if ((bool)GetValue(NonMapProperty) == true)
                return base.MeasureOverride(constraint);

            if (m_bGlobeScale)
            {
                // Widens by 1/cos(latitude): at 60 degrees cos is 0.5, so ScaleX is 2; at the
                // equator it is 1. Only ScaleX changes, so heights are not affected.
                double ScaleStretch = 1.0 / Math.Cos(SiteLabelSettings.Latitude * ProjUtil.DEG_TO_RAD);

                ScaleTransform stContent = (ScaleTransform)Template.FindName("scaleContent", this);
                if (stContent != null)
                {
                    stContent.ScaleX = ScaleStretch;
                }

                ScaleTransform stGridSymbol = (ScaleTransform)Template.FindName("scaleGridSymbol", this);
                if (stGridSymbol != null)
                {
                    stGridSymbol.ScaleX = ScaleStretch;
                }

                ScaleTransform stGridSymbolHover = (ScaleTransform)Template.FindName("scaleGridSymbolHover", this);
                if (stGridSymbolHover != null)
                {
                    stGridSymbolHover.ScaleX = ScaleStretch;
                }

                ScaleTransform stGridSymbolGlowColor = (ScaleTransform)Template.FindName("scaleGridSymbolGlowColor", this);
                if (stGridSymbolGlowColor != null)
                {
                    stGridSymbolGlowColor.ScaleX = ScaleStretch;
                }

            }

            // Each part is measured with infinite space so its DesiredSize is its natural size,
            // whatever constraint was passed in.
            Border borderMain = (Border)Template.FindName("borderMain", this);
            borderMain.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            Grid gridSymbol = (Grid)Template.FindName("gridSymbol", this);
            gridSymbol.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            m_rectIconBounds.Width = gridSymbol.DesiredSize.Width;
            m_rectIconBounds.Height = gridSymbol.DesiredSize.Height;

            ContentPresenter cpContent = (ContentPresenter)Template.FindName("content", this);
            cpContent.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            m_rectTextBounds.Width = cpContent.DesiredSize.Width;
            m_rectTextBounds.Height = cpContent.DesiredSize.Height;

            // The sub-text sits under the main text: the width is the larger of the two and the
            // heights add, so text of 80x16 with sub-text of 60x12 gives 80x28.
            if( m_tbSubText != null )
            {
                m_tbSubText.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                m_rectTextBounds.Width = Math.Max(m_tbSubText.DesiredSize.Width, m_rectTextBounds.Width);
                m_rectTextBounds.Height = m_tbSubText.DesiredSize.Height + m_rectTextBounds.Height;
            }


            // The desired size is symbol plus text in both directions: a 10x10 symbol with 80x28
            // of text asks for 90x38.
            if( m_tbSubText != null )
                return new Size(gridSymbol.DesiredSize.Width + m_rectTextBounds.Width,
                                gridSymbol.DesiredSize.Height + m_rectTextBounds.Height);
            else
                return new Size(gridSymbol.DesiredSize.Width + cpContent.DesiredSize.Width,
                                gridSymbol.DesiredSize.Height + cpContent.DesiredSize.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if ((bool)GetValue(NonMapProperty) == true)
                return base.ArrangeOverride(arrangeBounds);

            SiteLabelStyle ss = (SiteLabelStyle)GetValue(MasterStyleProperty);

                // The template root is arranged first, so the parts placed below keep their
                // places instead of being placed again by their panel.
                base.ArrangeOverride(arrangeBounds);
                Grid gridSymbol = (Grid)Template.FindName("gridSymbol", this);
                // The size comes from the last measure pass; the position is whatever was last
                // assigned through IconBounds.
                gridSymbol.Arrange(IconBounds);

                // The dot is hidden by opacity only, so the grid keeps its arranged place.
                if (SiteLabelSettings.DisplayPositionDot == false)
                    gridSymbol.Opacity = 0.0;
                else
                    gridSymbol.Opacity = 1.0;
    
                Grid gridSymbolHover = (Grid)Template.FindName("gridSymbolHover", this);
                gridSymbolHover.Arrange(IconBounds);

                if (SiteLabelSettings.DisplayPositionDot == false)
                    gridSymbolHover.Opacity = 0.0;
                else
                    gridSymbolHover.Opacity = 1.0;

                Grid gridSymbolGlowColor = (Grid)Template.FindName("gridSymbolGlowColor", this);
                gridSymbolGlowColor.Arrange(IconBounds);

                // The glow grid becomes visible only when a symbol effect is set; with no effect
                // and the dot shown, its opacity stays as it was before.
                if (SiteLabelSettings.DisplayPositionDot == false)
                    gridSymbolGlowColor.Opacity = 0.0;
                else if (ss != null && ss.LAMESymbol != SiteLabelStyle.LookAtMeEffect.None)
                    gridSymbolGlowColor.Opacity = 1.0;

                Canvas canvasContent = (Canvas)Template.FindName("canvasContent", this);
                canvasContent.Arrange(TextBounds);

            // Returns the whole offered size rather than the union of the rectangles placed above.
            return arrangeBounds;
        }
    }
}
