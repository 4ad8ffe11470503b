/*
 * Shows one city's clock as either an analog or a digital face, with an optional countdown, a glow
 * colour that can follow the minute or hour, and faded weather conditions. Setting ClockSettings
 * picks a style by resource name and fills in a default face decorator name. It also resolves the
 * city, creates this clock's AstroTime and sets the first glow colour. After that, each assignment
 * to the DateTime property acts as one tick: it advances AstroTime, publishes local time, feeds
 * CountdownTimeSpan, refreshes FreezeTime, checks weather staleness and recolours the glow.
 * Weather runs as a cycle: FadeOutCurrentConditions fades the old data, a one-second timer loads a
 * cached or freshly fetched WeatherDocument, and setting CurrentConditions fades it back in and
 * raises WeatherChanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using BraveRel.SpaceTime;
using BraveRel.Tools;
using BraveRel.CommonDialogs.ColorDialog;

namespace BraveRel.Controls
{
    /// <summary>
    /// Template parts are looked up by name at runtime (clockFaceDecorator, hourTransform, txtTime
    /// and others), and every lookup tolerates a part being absent by skipping the work for it.
    /// </summary>
    public class AEClockControl : Control
    {         
        /// <summary>
        /// The code only ever tests this string for the substring "_24Hour_", which selects 24-hour
        /// glow colouring; the empty default therefore means 12-hour colouring.
        /// </summary>
        public static readonly DependencyProperty FlagsProperty =
            DependencyProperty.Register("Flags", typeof(string),
              typeof(AEClockControl), new UIPropertyMetadata(""));
        

        public string Flags
        {
            get { return (string)GetValue(FlagsProperty); }
            set { SetValue(FlagsProperty, value); }
        }
                
        /// <summary>
        /// The metadata default is one AstroTime object shared by every clock that has no value of
        /// its own; once ClockSettings is set to non-null, OnClockSettingsChanged gives this clock
        /// its own instance, which the DateTime setter then mutates in place.
        /// </summary>
        public static readonly DependencyProperty AstroTimeProperty =
            DependencyProperty.Register("AstroTime", typeof(AstroTime),
              typeof(AEClockControl), new UIPropertyMetadata(new AstroTime()));


        public AstroTime AstroTime
        {
            get { return (AstroTime)GetValue(AstroTimeProperty); }
            set { SetValue(AstroTimeProperty, value); }
        }
                
        /// <summary>
        /// Points the default style key at this type, so WPF looks for a style keyed by
        /// AEClockControl until OnClockSettingsChanged replaces Style with one found by name.
        /// </summary>
        static AEClockControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                     typeof(AEClockControl), new FrameworkPropertyMetadata(typeof(AEClockControl)));
        }
        
        /// <summary>
        /// Assigning this property is what turns a bare control into a working clock; the change
        /// callback does all the style, city and glow setup.
        /// </summary>
        public static readonly DependencyProperty ClockSettingsProperty =
          DependencyProperty.Register("ClockSettings", typeof(ClockSettings), typeof(AEClockControl),
          new FrameworkPropertyMetadata(null,
          FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
          new PropertyChangedCallback(OnClockSettingsChanged)));

        public ClockSettings ClockSettings
        {
            get { return (ClockSettings)GetValue(ClockSettingsProperty); }
            set { SetValue(ClockSettingsProperty, value); }
        }
        
        // Super Theme style setting
        private static void OnClockSettingsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The callback is registered only for AEClockControl, so the cast is expected to
            // succeed.
            AEClockControl clock = obj as AEClockControl;
            ClockSettings clockSettings = (ClockSettings)args.NewValue;
            // A null new value changes nothing: the previous style, AstroTime and glow colour all
            // stay in place.
            if (clockSettings != null)
            {                
                if (clockSettings.ClockType == ClockType.Analog)
                {
                    // Clearing Style first means the next assignment is always a real property
                    // change, even when the resource lookup returns the same Style object, so the
                    // template is applied afresh.
                    clock.Style = null;
                    // FindResource throws when no resource has this name, and the cast assumes
                    // ClockStyle is an AnalogClockStyle whenever ClockType is Analog.
                    clock.Style = (Style)clock.FindResource(((AnalogClockStyle)clockSettings.ClockStyle).ClockStyleName);
                    // "NOTSET" acts as a marker for "no face chosen yet"; the chosen name is
                    // written back into the settings object, so later calls keep it. For a
                    // countdown clock whose ClockStyleName is "Round", the code tries
                    // "countdownFaceRoundDefault" and falls back to "countdownFaceDefault".
                    if (clockSettings.IsCountdownClock && ((AnalogClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName == "NOTSET")
                    {                       
                        string strCountdownAnalogFaceStyleName = "countdownFace" + ((AnalogClockStyle)clockSettings.ClockStyle).ClockStyleName + "Default";
                        
                        // TryFindResource returns null instead of throwing, which lets the
                        // style-specific face name fall back to the generic one.
                        if (clock.TryFindResource(strCountdownAnalogFaceStyleName) != null)
                        {
                            ((AnalogClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName = strCountdownAnalogFaceStyleName;                             
                        }
                        else
                        {
                            ((AnalogClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName = "countdownFaceDefault";
                        }
                    }
                    else if (((AnalogClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName == "NOTSET")
                    {
                        // A non-countdown analog clock follows the same pattern with the "face"
                        // prefix and falls back to "faceDefault".
                        string strAnalogFaceStyleName = "face" + ((AnalogClockStyle)clockSettings.ClockStyle).ClockStyleName + "Default";
                        if (clock.TryFindResource(strAnalogFaceStyleName) != null)
                        {
                            ((AnalogClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName = strAnalogFaceStyleName; 
                        }
                        else
                        {
                            ((AnalogClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName = "faceDefault";
                        }
                    }
                }
                else
                {
                    clock.Style = null;
                    // Digital clocks get the same two-step style reset, but they have no separate
                    // countdown face variant.
                    clock.Style = (Style)clock.FindResource(((DigitalClockStyle)clockSettings.ClockStyle).ClockStyleName);
                    if (((DigitalClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName == "NOTSET")
                    {
                        // For a digital ClockStyleName of "Led", the code tries
                        // "digitalFaceLedDefault" and otherwise uses "digitalFaceDefault".
                        string strDigitalFaceStyleName = "digitalFace" + ((DigitalClockStyle)clockSettings.ClockStyle).ClockStyleName + "Default";
                        if (clock.TryFindResource(strDigitalFaceStyleName) != null)
                        {
                            ((DigitalClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName = strDigitalFaceStyleName;
                        }
                        else
                        {
                            ((DigitalClockStyle)clockSettings.ClockStyle).ClockFaceDecoratorName = "digitalFaceDefault";
                        }                        
                    }
                }
                                
                // City is resolved from CityKey only when it is missing and is then cached on the
                // settings object, so repeated assignments skip the lookup.
                if (clockSettings.City == null)
                {
                    clockSettings.City = SpaceTimeManager.GetCity(clockSettings.CityKey);
                }
                // A fresh AstroTime starting at the current UTC instant gives this clock its own
                // time object; later ticks mutate it instead of replacing it.
                clock.AstroTime = new AstroTime(clockSettings.City, System.DateTime.UtcNow);
                // Sets the initial glow straight away instead of waiting for the next whole minute
                // in the DateTime setter. For example, at local minute 37 the colour comes from
                // ColorFromMinute(37).
                if (clock.ClockSettings.VaryGlowColor == VaryGlowColor.ByMinute)
                {
                    clock.ClockSettings.GlowColor = ColorUtilities.ColorFromMinute(clock.AstroTime.LocalTime.Minute);
                }

                if (clock.ClockSettings.VaryGlowColor == VaryGlowColor.ByHour)
                {
                    // The boolean passed to ColorFromHour is true only when Flags contains
                    // "_24Hour_".
                    if (clock.Flags.Contains("_24Hour_"))
                    {
                        clock.ClockSettings.GlowColor = ColorUtilities.ColorFromHour(clock.AstroTime.LocalTime.Hour, true);
                    }
                    else
                    {
                        clock.ClockSettings.GlowColor = ColorUtilities.ColorFromHour(clock.AstroTime.LocalTime.Hour, false);
                    }                    
                }                
                // The colour is stored both on the settings object and on this control's GlowColor
                // dependency property, which is the one bindings can observe.
                clock.GlowColor = clockSettings.GlowColor;
            }            
        }
                
        /// <summary>
        /// Holds the weather shown on the face; its change callback handles the fade-in and raises
        /// WeatherChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentConditionsProperty =
        DependencyProperty.Register("CurrentConditions", typeof(WeatherDocument), typeof(AEClockControl),
        new FrameworkPropertyMetadata(null,
        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
        new PropertyChangedCallback(OnCurrentConditionsChanged)));

        public WeatherDocument CurrentConditions
        {
            get { return (WeatherDocument)GetValue(CurrentConditionsProperty); }
            set { SetValue(CurrentConditionsProperty, value); }
        }


        private static void OnCurrentConditionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // ClockSettings is dereferenced next without a check, so this property is expected to
            // be set only after ClockSettings.
            AEClockControl clock = obj as AEClockControl;

            // Clearing WeatherRequested allows the DateTime setter's staleness check to start the
            // next fade-out and reload cycle. This happens for every change, including a change to
            // null.
            clock.ClockSettings.WeatherRequested = false;           

            // Fade in the new weather conditions
            ClockFaceDecorator faceDecorator = (ClockFaceDecorator)clock.Template.FindName("clockFaceDecorator", clock);
            // When the face decorator is missing, the animations are skipped, but WeatherChanged
            // is still raised below.
            if (faceDecorator != null)
            {
                CurrentConditionsIconControl currentConditionsIconControl = 
                    (CurrentConditionsIconControl)faceDecorator.Template.FindName("CurrentConditionsIcon", faceDecorator);
                if (currentConditionsIconControl != null)
                {
                    // Fades from 0 to 1 over one second. Because BeginAnimation takes over Opacity
                    // and holds the final value, the icon stays fully visible until the
                    // 0.75-second fade-out in FadeOutCurrentConditions replaces this animation.
                    DoubleAnimation animation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(1.00));
                    currentConditionsIconControl.BeginAnimation(Image.OpacityProperty, animation);
                }

                // The weather text fades in alongside the icon, using the same timing.
                TextBlock txtWeather = (TextBlock)faceDecorator.Template.FindName("txtWeather", faceDecorator);
                if (txtWeather != null)
                {
                    DoubleAnimation animation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(1.00));
                    txtWeather.BeginAnimation(TextBlock.OpacityProperty, animation);
                }
            }

            WeatherDocument oldValue = (WeatherDocument)args.OldValue;
            WeatherDocument newValue = (WeatherDocument)args.NewValue;

            // The routed event carries both the old and the new document, so handlers can compare
            // them.
            clock.OnWeatherChanged(oldValue, newValue);
        }

        #region Events

        /// <summary>
        /// Bubbles up the element tree. Listeners attach with AddHandler, because the class
        /// declares no CLR event wrapper for it.
        /// </summary>
        public static readonly RoutedEvent WeatherChangedEvent =
        EventManager.RegisterRoutedEvent("WeatherChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<WeatherDocument>), typeof(AEClockControl));

        /// <summary>
        /// Subclasses can override this to react before, or instead of, raising the routed event.
        /// </summary>
        protected virtual void OnWeatherChanged(WeatherDocument oldValue, WeatherDocument newValue)
        {
            RoutedPropertyChangedEventArgs<WeatherDocument> args = new RoutedPropertyChangedEventArgs<WeatherDocument>(oldValue, newValue);
            args.RoutedEvent = AEClockControl.WeatherChangedEvent;
            RaiseEvent(args);
        }

        /// <summary>
        /// Makes CountdownComplete fire only once when the countdown first reaches zero;
        /// ClearEventComplete re-arms it.
        /// </summary>
        bool m_bCountdownCompleteEventRaised = false;

        /// <summary>
        /// The stored value is never negative unless time is frozen, because the CLR setter clamps
        /// it at zero.
        /// </summary>
        public static readonly DependencyProperty CountdownTimeSpanProperty =
        DependencyProperty.Register("CountdownTimeSpan", typeof(TimeSpan), typeof(AEClockControl),
           new UIPropertyMetadata(new TimeSpan(0)));

        /// <summary>
        /// The logic in this setter runs only when code assigns the CLR property, as the DateTime
        /// setter does. Bindings and SetValue calls write the dependency property directly and
        /// bypass the rebinding and clamping.
        /// </summary>
        public TimeSpan CountdownTimeSpan
        {
            get { return (TimeSpan)GetValue(CountdownTimeSpanProperty); }
            set
            {
                // ClockSettings must be non-null here. Non-countdown clocks skip all the rebinding
                // and only store the value.
                if (ClockSettings.IsCountdownClock)
                {
                    if (ClockSettings.ClockType == ClockType.Analog)
                    {
                        // A template that offers "hour24Transform" switches the settings to
                        // 24-hour mode, and this flag persists on the shared settings object;
                        // otherwise the code falls back to the 12-hour "hourTransform".
                        RotateTransform hourTransform = (RotateTransform)this.Template.FindName("hour24Transform", this);                    
                        if (hourTransform != null)
                        {
                            ClockSettings.Is24Hour = true;
                        }    
                        else
                        {
                            hourTransform = (RotateTransform)this.Template.FindName("hourTransform", this);                        
                        }

                        if (hourTransform != null)
                        {
                            // Attach the bindings, unbinding if necessary
                            Binding hourTransformBinding = BindingOperations.GetBinding(hourTransform, RotateTransform.AngleProperty);
                            // Once rebound, the binding path is "CountdownTimeSpan", so this check
                            // makes the rebinding happen on the first countdown tick only. The
                            // code expects the transform to already carry a binding.
                            if (!hourTransformBinding.Path.Path.Contains("Countdown"))
                            {
                                Binding b = new Binding();
                                b.Source = this;
                                b.Path = new PropertyPath("CountdownTimeSpan");
                                // In 24-hour mode the hour hand uses Hours24CountdownConverter,
                                // and txtDaysRemaining is bound to the whole ClockSettings object.
                                // That text is therefore re-evaluated when the ClockSettings
                                // property is replaced, not on every tick.
                                if (ClockSettings.Is24Hour)
                                {
                                    b.Converter = new Hours24CountdownConverter();
                                    ClockFaceDecorator faceDecorator = (ClockFaceDecorator)this.Template.FindName("clockFaceDecorator", this);
                                    if (faceDecorator != null)
                                    {
                                        TextBlock txtDaysRemaining = (TextBlock)faceDecorator.Template.FindName("txtDaysRemaining", faceDecorator);
                                        if (txtDaysRemaining != null)
                                        {
                                            Binding daysBinding = new Binding();
                                            daysBinding.Source = this;
                                            daysBinding.Path = new PropertyPath("ClockSettings");
                                            daysBinding.Converter = new DaysRemaining24HourConverter();
                                            txtDaysRemaining.SetBinding(TextBlock.TextProperty, daysBinding);
                                        }
                                    }
                                }
                                else
                                {
                                    b.Converter = new HoursCountdownConverter();
                                }
                                // SetBinding replaces whatever binding the template set on the
                                // hour hand's angle.
                                BindingOperations.SetBinding(hourTransform, RotateTransform.AngleProperty, b);
                            }
                        }
                        
                        // The minute hand is switched to MinutesCountdownConverter once, using the
                        // same "Countdown" path check.
                        RotateTransform minuteTransform = (RotateTransform)this.Template.FindName("minuteTransform", this);
                        if (minuteTransform != null)
                        {
                            // Attach the bindings, unbinding if necessary
                            Binding minuteTransformBinding = BindingOperations.GetBinding(minuteTransform, RotateTransform.AngleProperty);
                            if (!minuteTransformBinding.Path.Path.Contains("Countdown"))
                            {
                                Binding b = new Binding();
                                b.Source = this;
                                b.Path = new PropertyPath("CountdownTimeSpan");
                                b.Converter = new MinutesCountdownConverter();
                                BindingOperations.SetBinding(minuteTransform, RotateTransform.AngleProperty, b);
                            } 
                        }

                        // The second hand is switched to SecondsCountdownConverter in the same
                        // way.
                        RotateTransform secondTransform = (RotateTransform)this.Template.FindName("secondTransform", this);
                        if (secondTransform != null)
                        {
                            // Attach the bindings, unbinding if necessary
                            Binding secondTransformBinding = BindingOperations.GetBinding(secondTransform, RotateTransform.AngleProperty);
                            if (!secondTransformBinding.Path.Path.Contains("Countdown"))
                            {
                                Binding b = new Binding();
                                b.Source = this;
                                b.Path = new PropertyPath("CountdownTimeSpan");
                                b.Converter = new SecondsCountdownConverter();
                                BindingOperations.SetBinding(secondTransform, RotateTransform.AngleProperty, b);
                            } 
                        }
                    }
                    else
                    {
                        // For digital faces, the time and seconds TextBlocks are bound to the
                        // countdown through their own converters instead of rotating hands.
                        ClockFaceDecorator faceDecorator = (ClockFaceDecorator)this.Template.FindName("clockFaceDecorator", this);
                        if (faceDecorator != null)
                        {
                            TextBlock txtTime = (TextBlock)faceDecorator.Template.FindName("txtTime", faceDecorator);
                            if (txtTime != null)
                            {
                                // Attach the bindings, unbinding if necessary
                                Binding txtTimeBinding = BindingOperations.GetBinding(txtTime, TextBlock.TextProperty);
                                // The visibility bindings for txtTime24 and txtTimeAMPM are
                                // attached only inside this one-time rebind, so they hang off the
                                // same "Countdown" path check.
                                if (!txtTimeBinding.Path.Path.Contains("Countdown"))
                                {
                                    Binding timeBinding = new Binding();
                                    timeBinding.Source = this;
                                    timeBinding.Path = new PropertyPath("CountdownTimeSpan");
                                    timeBinding.Converter = new DigitalCountdownTimeConverter();
                                    txtTime.SetBinding(TextBlock.TextProperty, timeBinding);
                                    TextBlock txtTime24 = (TextBlock)faceDecorator.Template.FindName("txtTime24", faceDecorator);
                                    if (txtTime24 != null)
                                    {
                                        Binding time24Binding = new Binding();
                                        time24Binding.Source = this;
                                        time24Binding.Path = new PropertyPath("ClockSettings");
                                        // IsCountdownNoVisibilityConverter receives the
                                        // ClockSettings object and decides whether the 24-hour
                                        // marker is shown.
                                        time24Binding.Converter = new IsCountdownNoVisibilityConverter();
                                        txtTime24.SetBinding(TextBlock.VisibilityProperty, time24Binding);
                                    }
                                }
                            }

                            // The seconds text is rebound separately, so a template that has only
                            // one of txtTime and txtTimeSec still gets that one switched.
                            TextBlock txtTimeSec = (TextBlock)faceDecorator.Template.FindName("txtTimeSec", faceDecorator);
                            if (txtTimeSec != null)
                            {
                                // Attach the bindings, unbinding if necessary
                                Binding txtTimeSecBinding = BindingOperations.GetBinding(txtTimeSec, TextBlock.TextProperty);
                                if (!txtTimeSecBinding.Path.Path.Contains("Countdown"))
                                {
                                    Binding timeSecBinding = new Binding();
                                    timeSecBinding.Source = this;
                                    timeSecBinding.Path = new PropertyPath("CountdownTimeSpan");
                                    timeSecBinding.Converter = new DigitalCountdownSecondsConverter();
                                    txtTimeSec.SetBinding(TextBlock.TextProperty, timeSecBinding);
                                    TextBlock txtTimeAMPM = (TextBlock)faceDecorator.Template.FindName("txtTimeAMPM", faceDecorator);
                                    if (txtTimeAMPM != null)
                                    {
                                        Binding timeAMPMBinding = new Binding();
                                        timeAMPMBinding.Source = this;
                                        timeAMPMBinding.Path = new PropertyPath("ClockSettings");
                                        // The AM/PM marker's visibility is bound with the same
                                        // converter as the 24-hour marker.
                                        timeAMPMBinding.Converter = new IsCountdownNoVisibilityConverter();
                                        txtTimeAMPM.SetBinding(TextBlock.VisibilityProperty, timeAMPMBinding);
                                    }
                                }
                            }
                        }                        
                    }
                }                

                // Clamps at zero and raises the event once. For example, an event at 10:00:00 with
                // local time 10:00:05 gives -5 seconds, which fires CountdownComplete if it has
                // not yet fired and stores TimeSpan.Zero. While App.g_ndtFreezeTime has a value,
                // negative spans are stored as they are and no event fires.
                TimeSpan timeSpan = value;
                if (timeSpan.TotalSeconds <= 0 && !App.g_ndtFreezeTime.HasValue)
                {
                    if (!m_bCountdownCompleteEventRaised)
                    {
                        RaiseEvent(new RoutedEventArgs(AEClockControl.CountdownCompleteEvent, this));
                        m_bCountdownCompleteEventRaised = true;
                    }

                    SetValue(CountdownTimeSpanProperty, TimeSpan.Zero);
                }
                else
                {
                    SetValue(CountdownTimeSpanProperty, value);
                }                
            }
        }

        /// <summary>
        /// Call this when a countdown is restarted so that the next time it reaches zero raises
        /// CountdownComplete again.
        /// </summary>
        public void ClearEventComplete()
        {
            m_bCountdownCompleteEventRaised = false;
        }

        /// <summary>
        /// The metadata default DateTime.Now is evaluated once, when the type's static fields
        /// initialise, not when each clock is created.
        /// </summary>
        public static readonly DependencyProperty CountdownDateTimeProperty =
        DependencyProperty.Register("CountdownDateTime", typeof(DateTime), typeof(AEClockControl),
        new UIPropertyMetadata(DateTime.Now));

        public DateTime CountdownDateTime
        {
            get { return (DateTime)GetValue(CountdownDateTimeProperty); }
            set
            {
                SetValue(CountdownDateTimeProperty, value);                
            }
        }

        /// <summary>
        /// Keep track of the time the last time shade was updated
        /// </summary>
        DateTime m_dtLastTimeShadeUpdate = DateTime.UtcNow;

        /// <summary>
        /// Identifies the CountdownComplete routed event.
        /// </summary>
        public static readonly RoutedEvent CountdownCompleteEvent =
        EventManager.RegisterRoutedEvent("CountdownComplete", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(AEClockControl));

        /// <summary>
        /// Occurs when the countdown reaches zero.
        /// </summary>
        public event RoutedEventHandler CountdownComplete
        {
            // Add a route event handler.
            add { AddHandler(AEClockControl.CountdownCompleteEvent, value); }

            // Remove a route event handler.
            remove { RemoveHandler(AEClockControl.CountdownCompleteEvent, value); }
        }        
        
        /// <summary>
        /// Refreshed by the DateTime setter, either on every tick while time is frozen or once per
        /// time-shade interval; like CountdownDateTime, its default is fixed at type
        /// initialisation.
        /// </summary>
        public static readonly DependencyProperty FreezeTimeProperty =
        DependencyProperty.Register("FreezeTime", typeof(DateTime), typeof(AEClockControl),
        new UIPropertyMetadata(DateTime.Now));

        public DateTime FreezeTime
        {
            get { return (DateTime)GetValue(FreezeTimeProperty); }
            set
            {
                SetValue(FreezeTimeProperty, value);
            }
        }

        #endregion      
        #region DateTime Dependency Property

        /// <summary>
        /// Gets/sets the date and time represented by this clock face.
        /// </summary>
        public static DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime), typeof(AEClockControl),
            new PropertyMetadata(DateTime.Now, OnDateTimeInvalidated));

        /// <summary>
        /// Starting at -1 guarantees that the first tick differs from both values and always
        /// publishes DateTime.
        /// </summary>
        int m_nPrevHours = -1, m_nPrevMinutes = -1;
        
        /// <summary>
        /// The getter returns the clock's local time, not the value that was passed in. The setter
        /// serves as the per-tick update for everything time-dependent.
        /// </summary>
        public DateTime DateTime
        {
            get
            {                
                return (DateTime)GetValue(DateTimeProperty);
            }
            set
            {                
                // Without ClockSettings the whole assignment is ignored, including the stored
                // DateTime value.
                if (ClockSettings != null)
                {
                    AstroTime.DT = value;
                    // I fudged around with make DateTime a DependencyProperty so pulled this trick
                    AstroTime astroTime = this.AstroTime;
                    // Setting the same AstroTime object back after null turns it into two real
                    // property changes, so bindings on AstroTime re-read the object that was just
                    // mutated through DT.
                    this.AstroTime = null;
                    this.AstroTime = astroTime;
                    // End Trick

                    if (ClockSettings.ClockType == ClockType.Digital && !((DigitalClockStyle)ClockSettings.ClockStyle).DisplaySeconds)
                    {
                        // Digital faces without seconds publish only when the hour or minute
                        // changes, for example at 10:15:00, while 10:15:01 to 10:15:59 are
                        // skipped. This comparison must run before m_nPrevHours and m_nPrevMinutes
                        // are updated below.
                        if (this.AstroTime.LocalTime.Hour != m_nPrevHours ||
                           this.AstroTime.LocalTime.Minute != m_nPrevMinutes)
                        {
                            SetValue(DateTimeProperty, this.AstroTime.LocalTime);
                        }
                    }
                    else
                    {
                        SetValue(DateTimeProperty, this.AstroTime.LocalTime);
                    }

                    if (this.AstroTime.LocalTime.Hour != m_nPrevHours)
                    {
                        m_nPrevHours = this.AstroTime.LocalTime.Hour;
                    }
                    if (this.AstroTime.LocalTime.Minute != m_nPrevMinutes)
                    {
                        m_nPrevMinutes = this.AstroTime.LocalTime.Minute;
                    }
                    
                    // Goes through the CountdownTimeSpan setter, not SetValue, so the one-time
                    // rebinding and zero clamping happen. For example, an event at 18:00 with
                    // local time 17:30 gives 30 minutes.
                    if (ClockSettings.IsCountdownClock)
                    {
                        ClockSettings.CountdownClockSettings.AstroTime = AstroTime;
                        CountdownTimeSpan = ClockSettings.CountdownClockSettings.EventDateTime - ClockSettings.CountdownClockSettings.AstroTime.LocalTime;
                    }

                    // FreezeTime is refreshed on every tick while time is frozen. Otherwise it is
                    // refreshed once more than g_nTimeShadeUpdateSeconds have passed since
                    // m_dtLastTimeShadeUpdate.
                    if (App.g_ndtFreezeTime.HasValue ||
                        DateTime.UtcNow > m_dtLastTimeShadeUpdate + TimeSpan.FromSeconds(SpaceTimeManager.g_nTimeShadeUpdateSeconds))
                    {
                        m_dtLastTimeShadeUpdate = DateTime.UtcNow;
                        if (App.g_ndtFreezeTime.HasValue)
                        {
                            // While time is frozen, FreezeTime follows the frozen value rather
                            // than this clock's own time.
                            FreezeTime = App.g_ndtFreezeTime.Value;
                        }
                        else
                        {
                            FreezeTime = AstroTime.DT;
                        }
                    }

                    // Weather is only refreshed when g_bWeatherUnlocked is set; otherwise
                    // CurrentConditions is left untouched.
                    if (TimeZoneVersion.g_bWeatherUnlocked)
                    {
                        // Time to check out weather???
                        if (CurrentConditions == null || 
                            DateTime.UtcNow > CurrentConditions.LastWeatherUpdate + TimeSpan.FromSeconds(SpaceTimeManager.g_nWeatherUpdateSeconds))                    
                        {
                            // Starts the fade-out and reload cycle when no conditions exist or
                            // they are older than g_nWeatherUpdateSeconds.
                            // FadeOutCurrentConditions does nothing while a request is pending, so
                            // stale ticks do not restart it.
                            FadeOutCurrentConditions();
                        }
                    }
                    
                    // Glow colours change only on a tick that lands exactly on second zero; any
                    // ticks in between keep the current colour.
                    if (AstroTime.DT.Second == 0)
                    {
                        if (ClockSettings.VaryGlowColor == VaryGlowColor.ByMinute)
                        {
                            // The colour is written to both ClockSettings and the GlowColor
                            // dependency property, matching the initial setup in
                            // OnClockSettingsChanged.
                            ClockSettings.GlowColor = ColorUtilities.ColorFromMinute(AstroTime.LocalTime.Minute);
                            GlowColor = ClockSettings.GlowColor;

                            Trace.WriteLine("Updating glow color by minute: " + ClockSettings.ID.ToString() + ", name: " + ClockSettings.CityKey);
                        }
                        
                        // At the top of the hour (minute 0, second 0), hour-based colouring picks
                        // a new colour, choosing 12-hour or 24-hour mapping from Flags as at
                        // setup.
                        if (AstroTime.LocalTime.Minute == 0 && AstroTime.DT.Second == 0)
                        {
                            if (ClockSettings.VaryGlowColor == VaryGlowColor.ByHour)
                            {
                                if (this.Flags.Contains("_24Hour_"))
                                {
                                    ClockSettings.GlowColor = ColorUtilities.ColorFromHour(AstroTime.LocalTime.Hour, true);
                                }
                                else
                                {
                                    ClockSettings.GlowColor = ColorUtilities.ColorFromHour(AstroTime.LocalTime.Hour, false);
                                }
                                GlowColor = ClockSettings.GlowColor;
                            }
                        }                        
                    }                    
                }
            }
        }              

        private static void OnDateTimeInvalidated(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion 

        /// <summary>
        /// Unless OnClockSettingsChanged or a minute or hour change replaces it, this fixed RGB
        /// colour is what templates see.
        /// </summary>
        public static readonly DependencyProperty GlowColorProperty =
            DependencyProperty.Register("GlowColor", typeof(Color), typeof(AEClockControl),
             new UIPropertyMetadata(Color.FromRgb(116, 248, 255)));

        public Color GlowColor
        {
            get { return (Color)GetValue(GlowColorProperty); }
            set { SetValue(GlowColorProperty, value); }
        }                

        /// <summary>
        /// Runs only when no weather request is pending. The icon fades only if it is fully opaque,
        /// so an icon already mid-fade or hidden is not snapped back to 1; the text fades
        /// unconditionally.
        /// </summary>
        private void FadeOutCurrentConditions()
        {
            if (!ClockSettings.WeatherRequested)
            {
                // Fade out the old weather conditions
                ClockFaceDecorator faceDecorator = (ClockFaceDecorator)this.Template.FindName("clockFaceDecorator", this);
                if (faceDecorator != null)
                {
                    CurrentConditionsIconControl currentConditionsIconControl =
                        (CurrentConditionsIconControl)faceDecorator.Template.FindName("CurrentConditionsIcon", faceDecorator);
                    if (currentConditionsIconControl != null && currentConditionsIconControl.Opacity == 1)
                    {
                        // The 0.75-second fade-out finishes before the one-second timer below
                        // fires, so new weather loads only after the old weather has disappeared.
                        DoubleAnimation animation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.75));
                        currentConditionsIconControl.BeginAnimation(Image.OpacityProperty, animation);
                    }

                    TextBlock txtWeather = (TextBlock)faceDecorator.Template.FindName("txtWeather", faceDecorator);
                    if (txtWeather != null)
                    {
                        DoubleAnimation animation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.75));
                        txtWeather.BeginAnimation(TextBlock.OpacityProperty, animation);
                    }
                }

                // Setup a timer to count down to reload the WeatherDocument...so it can fade in after we fade out here
                if (m_timerLoadWeatherAfterFadeOut == null)
                {
                    // The timer is created once, on first use, and reused; setting IsEnabled again
                    // restarts its one-second wait.
                    m_timerLoadWeatherAfterFadeOut = new DispatcherTimer();
                    m_timerLoadWeatherAfterFadeOut.Interval = TimeSpan.FromSeconds(1);
                    m_timerLoadWeatherAfterFadeOut.Tick += new EventHandler(m_timerLoadWeatherAfterFadeOut_Tick);
                }
                m_timerLoadWeatherAfterFadeOut.IsEnabled = true;
            }
        }

        DispatcherTimer m_timerLoadWeatherAfterFadeOut;

        /// <summary>
        /// Loads weather after the fade-out, preferring a cached document and fetching only when
        /// the cache has nothing fresh.
        /// </summary>
        private void m_timerLoadWeatherAfterFadeOut_Tick(object sender, EventArgs e)
        {
            // Disabling the timer first makes each fade-out produce exactly one tick.
            m_timerLoadWeatherAfterFadeOut.IsEnabled = false;

            // First check to see if we have it in the queue...if so, update and fade in
            WeatherDocument weatherDoc = App.g_AESpaceTimeData.GetWeatherConditionsByID(ClockSettings.ID);
            if (weatherDoc != null)
            {
                // The cached document is used only if it is still within g_nWeatherUpdateSeconds.
                // For example, with that value at 600 and the document updated 300 seconds ago, it
                // is fresh and is shown.
                if (DateTime.UtcNow <= weatherDoc.LastWeatherUpdate + TimeSpan.FromSeconds(SpaceTimeManager.g_nWeatherUpdateSeconds))
                {
                    // Setting CurrentConditions runs OnCurrentConditionsChanged, which fades the
                    // conditions in and sets WeatherRequested back to false.
                    ClockSettings.WeatherRequested = true;
                    // Setting this property will fade in new wx cond
                    CurrentConditions = weatherDoc;
                    return;
                }
            }

            // If not, fetch it...will be faded in from there
            if (!ClockSettings.WeatherRequested)
            {
                // Marking the request before creating the fetcher stops further ticks and
                // fade-outs from starting a second request while this one is pending.
                ClockSettings.WeatherRequested = true;

                // The fetcher is handed this control and its settings and is not kept in any field
                // here.
                new WeatherFetcher(this, ClockSettings);
            }
        }
    }
}
