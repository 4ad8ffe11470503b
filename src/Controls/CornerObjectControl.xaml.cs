/*
 * Shows one of several kinds of content in a corner: a clock, a countdown, current weather, a
 * globe, a moon, or nothing. The user picks the content from a right-click context menu. Assigning
 * the CornerSettings dependency property runs SetContentMode. That method hides every panel and
 * shows the one matching ThisCornerContent. It also resolves the chosen clock from
 * App.g_AESpaceTimeData into the ClockSettings property and rebuilds the menu. ClockSettings
 * changes are passed on to the child clock, countdown or globe, and each DateTime tick goes to
 * both clocks, while the globe and moon are refreshed only at a throttled interval or to a frozen
 * time. Weather reloads by fading out, then after a one-second DispatcherTimer either showing
 * cached conditions or starting a WeatherFetcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using BraveRel.SpaceTime;
using BraveRel.Tools;

namespace BraveRel.Controls
{
	/// <summary>
	/// Interaction logic for CornerObjectControl.xaml
	/// </summary>
	public partial class CornerObjectControl : UserControl
	{
		#region Constructor
		public CornerObjectControl()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.DataContext = this;
		}
		#endregion
		#region public void HideCornerObjectBorder()
		public void HideCornerObjectBorder()
		{
			// Hidden rather than Collapsed, so the border still takes up its layout space.
			borderHighlight.Visibility = Visibility.Hidden;
		}
		#endregion
		//--------------------------
		//--------------------------
		//-- Performed only at startup
		//--------------------------
		//--------------------------
		#region Menu Functions
		#region private void AddContextMenu()
		/// <summary>
		/// This method adds the menus as dependent on the current selection
		/// </summary>
		private void AddContextMenu()
		{	// Add context menu
			// Builds a complete new menu on every call and assigns it to this.ContextMenu at the
			// end. Check marks are taken from the current CornerSettings, so they are only correct
			// after a rebuild. This method needs CornerSettings to be non-null.
			ContextMenu contextMenu = new ContextMenu();

			// context menu: blank
			MenuItem miBlank = new MenuItem();
			miBlank.Header = "_Blank";
			// The tag carries a name and an optional object; the clock and countdown entries below
			// put their ClockSettings there, and the click handlers read it back from
			// ObjectReference.
			miBlank.Tag = new MenuTagInfo("Blank", null);
			miBlank.Click += new RoutedEventHandler(miBlank_Click);
			if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.Blank)
				miBlank.IsChecked = true;
			contextMenu.Items.Add(miBlank);

			// context menu: Clock ---------------
			MenuItem miClock = new MenuItem();
			miClock.Header = "_Clock";
			miClock.Tag = new MenuTagInfo("Clock", null);
			miClock.Click += new RoutedEventHandler(miClock_Click);
			if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.Clock)
				miClock.IsChecked = true;
			contextMenu.Items.Add(miClock);

			// context menu: Countdown Clock
			MenuItem miCountdown = new MenuItem();
			miCountdown.Header = "Count_down";
			miCountdown.Tag = new MenuTagInfo("Countdown", null);
			miCountdown.Click += new RoutedEventHandler(miCountdown_Click);
			if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.CountdownClock)
				miCountdown.IsChecked = true;
			contextMenu.Items.Add(miCountdown);

			// context menu: Current Conditions ------
			MenuItem miWeather;
			// The current conditions entry is offered only while g_bWeatherUnlocked is true.
			if (TimeZoneVersion.g_bWeatherUnlocked == true)
			{
				miWeather = new MenuItem();
				miWeather.Header = "C_urrent conditions";
				miWeather.Tag = new MenuTagInfo("CurrentConditions", null);
				miWeather.Click += new RoutedEventHandler(miWeather_Click);
				if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.CurrentConditions)
					miWeather.IsChecked = true;
				contextMenu.Items.Add(miWeather);
			}

			// context menu: Globe ---------------
			MenuItem miGlobe = new MenuItem();
			miGlobe.Header = "_Globe";
			miGlobe.Tag = new MenuTagInfo("Globe", null);
			miGlobe.Click += new RoutedEventHandler(miGlobe_Click);
			if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.Globe)
				miGlobe.IsChecked = true;
			contextMenu.Items.Add(miGlobe);

			// context menu: Moon ---------------
			MenuItem miMoon = new MenuItem();
			miMoon.Header = "_Moon";
			miMoon.Tag = new MenuTagInfo("Moon", null);
			miMoon.Click += new RoutedEventHandler(miMoon_Click);
			if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.Moon)
				miMoon.IsChecked = true;
			contextMenu.Items.Add(miMoon);

			// context menu: separator
			try
			{
				// Clock/Current Conditions/Globe
				if (this.CornerSettings.ThisCornerContent != CornerObjectSettings.CornerContent.Blank &&
					 this.CornerSettings.ThisCornerContent != CornerObjectSettings.CornerContent.Moon &&
					 this.CornerSettings.ThisCornerContent != CornerObjectSettings.CornerContent.Text &&
					 this.CornerSettings.ThisCornerContent != CornerObjectSettings.CornerContent.CountdownClock)
				{
					// Reached by Clock, CurrentConditions, Globe and TimeDifference, which are all
					// the values not excluded above. These modes get a "Set to" submenu that lists
					// clocks under their group names.
					contextMenu.Items.Add(new Separator());

					// SetTo menu
					MenuItem miSetTo = new MenuItem();
					miSetTo.Header = "_Set to";
					miSetTo.Tag = new MenuTagInfo("Set", null);
					contextMenu.Items.Add(miSetTo);

					//Load Groups
					MenuItem miRoot = new MenuItem();
					miRoot.Header = "Select clock from group";

					miSetTo.Items.Add(miRoot);								//Add root miRoot directly under miSetTo

					// For each group name, every clock setting is scanned and the ones with a
					// matching GroupName are added. A clock whose GroupName is missing from
					// ClockGroupNames is therefore listed nowhere.
					foreach (string GroupName in App.g_AESpaceTimeData.ClockGroupNames)
					{	// Create submenus for each group name
						MenuItem miSG = new MenuItem();
						miSG.Header = GroupName;
						miRoot.Items.Add(miSG);
						for (int i = 0; i < App.g_AESpaceTimeData.ClockSettings.Count; i++)
						{
							ClockSettings cs = App.g_AESpaceTimeData.ClockSettings[i];
							if (cs.GroupName == GroupName)
							{	// individual clocks in that group
								MenuItem miGC = new MenuItem();
								miGC.Header = cs.City.CityName;
								miGC.Tag = new MenuTagInfo("SelectedCity", cs);
								miGC.Click += new RoutedEventHandler(miCity_Click);
								// Only the clock whose ID equals the ID saved for this corner is
								// checked.
								if (this.CornerSettings.ClockSettingsID == cs.ID)
									miGC.IsChecked = true;
								miSG.Items.Add(miGC);
							}
						}
					}
				}
				//Set results for countdown
				else if (this.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.CountdownClock)
				{
					// Countdown mode gets a flat list of every countdown setting, labelled by its
					// event description and not grouped.
					contextMenu.Items.Add(new Separator());

					// SetTo menu
					MenuItem miSetTo = new MenuItem();
					miSetTo.Header = "_Set to";
					miSetTo.Tag = new MenuTagInfo("Set", null);
					contextMenu.Items.Add(miSetTo);

					// Countdown Clocks in the app
					for (int i = 0; i < App.g_AESpaceTimeData.CountdownSettings.Count; i++)
					{
						ClockSettings csC = App.g_AESpaceTimeData.CountdownSettings[i];
						MenuItem miCC = new MenuItem();
						miCC.Header = csC.CountdownClockSettings.EventDescription;
						miCC.Tag = new MenuTagInfo("SelectedCountdown", csC);
						miCC.Click += new RoutedEventHandler(miCountdownSelect_Click);
						if (this.CornerSettings.CountdownClockSettingsID == csC.ID)
							miCC.IsChecked = true;
						miSetTo.Items.Add(miCC);
					}
				}
			}
			catch { }

			// Still reached if building the "Set to" section threw, because the empty catch
			// discards the exception, so the size submenu is always added.
			contextMenu.Items.Add(new Separator());
			////////// Set Size ------------
			MenuItem miCornerObjectSize = new MenuItem();
			miCornerObjectSize.Header = "Corner object _size";
			miCornerObjectSize.Tag = new MenuTagInfo("CornerObjectSize", null);

				StackPanel spSlider = new StackPanel();
				spSlider.Orientation = Orientation.Horizontal;

					Slider slider = new Slider();
					// The value is set before ValueChanged is attached, so filling the slider does
					// not write back into ObjectSize. A saved size outside 100–500 is clamped by
					// the slider but left unchanged in the settings until the user moves it.
					slider.Minimum = 100;
					slider.Maximum = 500;
					slider.Value = (double)this.CornerSettings.ObjectSize;
					slider.Width = 150;
					slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slider_ValueChanged);
				spSlider.Children.Add(slider);

					TextBlock txtSliderValue = new TextBlock();
					txtSliderValue.Margin = new Thickness(4);
				spSlider.Children.Add(txtSliderValue);

			miCornerObjectSize.Items.Add(spSlider);

				MenuItem miDefault = new MenuItem();
				miDefault.Header = "Default size (250)";
				// The tag holds the slider itself so miDefaultSize_Click can move it; the move
				// raises ValueChanged, which stores the size, and the bindings below resize the
				// grid.
				miDefault.Tag = new MenuTagInfo("SliderValue", slider);
				miDefault.Click += new RoutedEventHandler(miDefaultSize_Click);
			miCornerObjectSize.Items.Add(miDefault);

			contextMenu.Items.Add(miCornerObjectSize);

			// The grid's width and height and the value label all follow the slider through
			// SliderValueToInt, so the corner stays square at a whole size. For example, a slider
			// value of 312.7 gives a 312 by 312 grid. Each rebuild binds to the newly created
			// slider, and SetBinding replaces the earlier binding.
			Binding bindSlider = new Binding();
			bindSlider.Source = slider;
			bindSlider.Path = new PropertyPath("Value");
			bindSlider.Converter = new SliderValueToInt();

			mainGrid.SetBinding(FrameworkElement.WidthProperty, bindSlider);
			mainGrid.SetBinding(FrameworkElement.HeightProperty, bindSlider);
			txtSliderValue.SetBinding(TextBlock.TextProperty, bindSlider);

			// Add context menu to object
			this.ContextMenu = contextMenu;
		}
		#endregion
		#region Context Menu Handlers
		/// <summary>
		/// Stores the chosen countdown in ClockSettings, where OnClockSettingsChanged hands it to
		/// the countdown clock because the mode is already CountdownClock. It then saves its ID in
		/// the corner settings.
		/// </summary>
		private void miCountdownSelect_Click(object sender, RoutedEventArgs e)
		{
			MenuItem miSender = sender as MenuItem;
			MenuTagInfo mtiSender = (MenuTagInfo)miSender.Tag;

			// Clearing first makes the property change even when the same object is picked again,
			// because a dependency property only runs its callback when the value differs.
			this.ClockSettings = null;		// release previous data
			this.ClockSettings = (ClockSettings)mtiSender.ObjectReference;
			this.CornerSettings.CountdownClockSettingsID = this.ClockSettings.ID;

			// Update context menu - when unloaded checkmarks will not toggle
			// therefor we reassign menus upon every click occurence.
			this.AddContextMenu();
		}
		/// <summary>
		/// Each slider move saves the truncated value, so 187.6 is stored as 187.
		/// </summary>
		private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Slider slider = (Slider)sender;
			this.CornerSettings.ObjectSize = (int)slider.Value;
		}
		/// <summary>
		/// 250 matches the default ObjectSize in CornerObjectSettings.
		/// </summary>
		private void miDefaultSize_Click(object sender, RoutedEventArgs e)
		{
			MenuItem miSender = sender as MenuItem;
			MenuTagInfo mtiSender = (MenuTagInfo)miSender.Tag;

			Slider sliderSize = (Slider)mtiSender.ObjectReference;
			sliderSize.Value = 250;
		}
		/// <summary>
		/// Applies the city picked under "Set to", saves its ID and rebuilds the menu. Weather is
		/// then reloaded for the new city in every mode, not only in CurrentConditions mode.
		/// </summary>
		private void miCity_Click(object sender, RoutedEventArgs e)
		{
			MenuItem miSender = sender as MenuItem;
			MenuTagInfo mtiSender = (MenuTagInfo)miSender.Tag;

			this.ClockSettings = null;		// release previous data
			this.ClockSettings = (ClockSettings)mtiSender.ObjectReference;
			this.CornerSettings.ClockSettingsID = this.ClockSettings.ID;

			// Update context menu - when unloaded checkmarks will not toggle
			// therefor we reassign menus upon every click occurence.
			this.AddContextMenu();

			// Reload weather
			FadeOutCurrentConditions();
		}
		/// <summary>
		/// Changing a field of CornerSettings leaves the same instance in the dependency property,
		/// so no callback fires. Each content handler therefore calls SetContentMode itself.
		/// </summary>
		private void miTimeDifference_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.TimeDifference;
			SetContentMode();
		}
		private void miTimeStamp_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.Text;
			SetContentMode();
		}
		private void miWeather_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.CurrentConditions;
			SetContentMode();
		}
		private void miMoon_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.Moon;
			SetContentMode();
		}
		private void miGlobe_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.Globe;
			SetContentMode();
		}
		private void miCountdown_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.CountdownClock;
			SetContentMode();
		}
		private void miClock_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.Clock;
			SetContentMode();
		}
		private void miBlank_Click(object sender, RoutedEventArgs e)
		{
			this.CornerSettings.ThisCornerContent = CornerObjectSettings.CornerContent.Blank;
			SetContentMode();
		}
		#endregion
		#endregion
		//--------------------------
		//--------------------------
		//-- Performed upon loading data
		//--------------------------
		//--------------------------
		#region public void HideAllContent()
		public void HideAllContent()
		{
			// Blank, Text and TimeDifference show none of these panels, so after this call they
			// leave the corner empty.
			this.pnlClock.Visibility = Visibility.Hidden;
			this.pnlCountdownClock.Visibility = Visibility.Hidden;
			this.pnlCurrentConditions.Visibility = Visibility.Hidden;
			this.pnlGlobe.Visibility = Visibility.Hidden;
			this.pnlMoon.Visibility = Visibility.Hidden;
			this.pnlText.Visibility = Visibility.Hidden;
			this.pnlTimeDifference.Visibility = Visibility.Hidden;
		}
		#endregion
		#region private void SetContentMode()
		/// <summary>
		/// Clock, CurrentConditions and Globe share ClockSettingsID, so switching between them
		/// keeps the same city. Countdown uses its own ID. If CornerSettings is null, everything
		/// stays hidden and the menu is not rebuilt.
		/// </summary>
		private void SetContentMode()
		{
			HideAllContent();

			if (this.CornerSettings != null)
			{
				switch (this.CornerSettings.ThisCornerContent)
				{
					case CornerObjectSettings.CornerContent.Clock:
						this.pnlClock.Visibility = Visibility.Visible;

						// In case this is the first time this thread has been shown,
						// we must initialize it.
						if (this.CornerSettings.ClockSettingsID == Guid.Empty &&
							App.g_AESpaceTimeData.ClockSettings.Count > 0)
						{
							// First use of a clock mode: with clocks [A, B] and no saved ID, the
							// corner adopts A's ID and keeps it in its settings.
							this.CornerSettings.ClockSettingsID = App.g_AESpaceTimeData.ClockSettings[0].ID;
						}
						// The clock is looked up only when the list is non-empty and an ID is set;
						// otherwise ClockSettings keeps whatever it held before.
						if (App.g_AESpaceTimeData.ClockSettings != null &&
							 App.g_AESpaceTimeData.ClockSettings.Count > 0 &&
							 this.CornerSettings.ClockSettingsID != Guid.Empty)
						{
							this.ClockSettings = null;		// release previous data
							this.ClockSettings = App.g_AESpaceTimeData.GetClockSettingsByID(
								this.CornerSettings.ClockSettingsID);
						}
						break;
					case CornerObjectSettings.CornerContent.CountdownClock:
						this.pnlCountdownClock.Visibility = Visibility.Visible;

						// In case this is the first time this thread has been shown,
						// we must initialize it.
						if (this.CornerSettings.CountdownClockSettingsID == Guid.Empty &&
							 App.g_AESpaceTimeData.CountdownSettings.Count > 0)
						{
							// A new countdown corner adopts the first countdown setting in the
							// same way.
							this.CornerSettings.CountdownClockSettingsID = App.g_AESpaceTimeData.CountdownSettings[0].ID;
						}
						if (App.g_AESpaceTimeData.CountdownSettings != null &&
							 App.g_AESpaceTimeData.CountdownSettings.Count > 0 &&
							 this.CornerSettings.CountdownClockSettingsID != Guid.Empty)
						{
							this.ClockSettings = null;		// release previous data
							// In this mode ClockSettings holds a countdown setting.
							// OnClockSettingsChanged routes it to the countdown clock because
							// ThisCornerContent was already set before this call.
							this.ClockSettings = App.g_AESpaceTimeData.GetCountdownClockSettingsByID(
								this.CornerSettings.CountdownClockSettingsID);
						}
						break;
					case CornerObjectSettings.CornerContent.CurrentConditions:
						this.pnlCurrentConditions.Visibility = Visibility.Visible;

						// In case this is the first time this thread has been shown,
						// we must initialize it.
						if (this.CornerSettings.ClockSettingsID == Guid.Empty &&
							App.g_AESpaceTimeData.ClockSettings.Count > 0)
						{
							this.CornerSettings.ClockSettingsID = App.g_AESpaceTimeData.ClockSettings[0].ID;
						}
						if (App.g_AESpaceTimeData.ClockSettings != null &&
							 App.g_AESpaceTimeData.ClockSettings.Count > 0 &&
							 this.CornerSettings.ClockSettingsID != Guid.Empty)
						{
							this.ClockSettings = null;		// release previous data
							this.ClockSettings = App.g_AESpaceTimeData.GetClockSettingsByID(
								this.CornerSettings.ClockSettingsID);
						}
						break;

					case CornerObjectSettings.CornerContent.Globe:
						// InitGlobe runs every time Globe mode is entered, before the panel
						// becomes visible.
						this.globeControl.InitGlobe();
						this.pnlGlobe.Visibility = Visibility.Visible;

						// In case this is the first time this thread has been shown,
						// we must initialize it.
						if (this.CornerSettings.ClockSettingsID == Guid.Empty &&
							App.g_AESpaceTimeData.ClockSettings.Count > 0)
						{
							this.CornerSettings.ClockSettingsID = App.g_AESpaceTimeData.ClockSettings[0].ID;
						}
						if (App.g_AESpaceTimeData.ClockSettings != null &&
							 App.g_AESpaceTimeData.ClockSettings.Count > 0 &&
							 this.CornerSettings.ClockSettingsID != Guid.Empty)
						{
							this.ClockSettings = null;		// release previous data
							// The content is Globe at this point, so the change callback also
							// hands this clock to globeControl.SelectedClock.
							this.ClockSettings = App.g_AESpaceTimeData.GetClockSettingsByID(
								this.CornerSettings.ClockSettingsID);
						}
						break;
					case CornerObjectSettings.CornerContent.Moon:
						// The hemisphere is read again from the application settings each time
						// Moon mode is entered.
						this.moonControl.SetHemisphere(BraveRel.Properties.Settings.Default.Hemisphere);
						this.pnlMoon.Visibility = Visibility.Visible;
						break;
					case CornerObjectSettings.CornerContent.Blank:
						break;
					case CornerObjectSettings.CornerContent.Text:
						break;
					case CornerObjectSettings.CornerContent.TimeDifference:
						break;
					default:
						break;
				}

				// Rebuilt so the check marks and the "Set to" section match the new mode.
				this.AddContextMenu();
			}
		}
		#endregion
		//--------------------------
		//--------------------------
		//-- Event and Time Handlers
		//--------------------------
		//--------------------------
		#region Event Handlers
		#region Subclass Field Changed
		//toggle subclass fields that CornerSettings is the container for
		private static void OnCornerSettingsChanged(DependencyObject obj,
																  DependencyPropertyChangedEventArgs args)
		{
			// Runs only when a different CornerObjectSettings instance is assigned, not when
			// fields of the current one change.
			CornerObjectControl coc = obj as CornerObjectControl;
			coc.SetContentMode();
		}

		//Proper Property Wrapping
		public CornerObjectSettings CornerSettings
		{
			get { return (CornerObjectSettings)GetValue(CornerSettingsProperty); }
			set { SetValue(CornerSettingsProperty, value); }
		}

		// DependencyProperty backer
		public static readonly DependencyProperty CornerSettingsProperty =
			DependencyProperty.Register("CornerSettings", typeof(CornerObjectSettings),
												 typeof(CornerObjectControl),
												 new FrameworkPropertyMetadata(
												 null, FrameworkPropertyMetadataOptions.AffectsMeasure |
														 	FrameworkPropertyMetadataOptions.AffectsArrange,
														 new PropertyChangedCallback(OnCornerSettingsChanged)));
		#endregion

		#region Subclass Field Changed
		private static void OnClockSettingsChanged(DependencyObject obj,
																 DependencyPropertyChangedEventArgs args)
		{
			// The clock of the content shown takes the corner's clock settings.
			CornerObjectControl coc = obj as CornerObjectControl;
			// Countdown mode feeds the countdown clock. Every other mode, including a null
			// CornerSettings, feeds the ordinary clock.
			if (coc.CornerSettings != null && coc.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.CountdownClock)
				coc.countdownClockObject.ClockSettings = (ClockSettings)args.NewValue;
			else
				coc.clockObject.ClockSettings = (ClockSettings)args.NewValue;
			// The globe turns to the corner's city, also when "Set to" picks another one.
			if (coc.CornerSettings != null && coc.CornerSettings.ThisCornerContent == CornerObjectSettings.CornerContent.Globe)
				coc.globeControl.SelectedClock = (ClockSettings)args.NewValue;
		}

		//Proper Property Wrapping
		public ClockSettings ClockSettings
		{
			get { return (ClockSettings)GetValue(ClockSettingsProperty); }
			set { SetValue(ClockSettingsProperty, value); }
		}

		// DependencyProperty backer
		public static readonly DependencyProperty ClockSettingsProperty =
			DependencyProperty.Register("ClockSettings", typeof(ClockSettings),
												 typeof(CornerObjectControl),
												 new FrameworkPropertyMetadata(
												 null, FrameworkPropertyMetadataOptions.AffectsMeasure |
													    FrameworkPropertyMetadataOptions.AffectsArrange,
													     new PropertyChangedCallback(OnClockSettingsChanged)));
		#endregion
		#region Subclass Field Changed
		private static void
			OnCurrentConditionsChanged(DependencyObject obj,
												  DependencyPropertyChangedEventArgs args)
		{
			CornerObjectControl coc = obj as CornerObjectControl;
			// Clears the request flag on every real change of the document, including a change to
			// null. After the timer handler assigns a cached document, the flag therefore ends up
			// false again. ClockSettings must be non-null when this runs.
			coc.ClockSettings.WeatherRequested = false;
			if (coc.CurrentConditions != null &&
				 coc.CurrentConditions.CurrentCondition != WeatherDocument.WeatherCondition.NotSet)
			{	// Start animations
				// The fade-in takes one second, longer than the 0.75 second fade-out in
				// FadeOutCurrentConditions.
				DoubleAnimation doubleAnimation =
					new DoubleAnimation(0, 1.0, TimeSpan.FromSeconds(1));
				coc.CurrentConditionsIcon.BeginAnimation(Control.OpacityProperty, doubleAnimation);
				DoubleAnimation doubleAnimation2 =
					new DoubleAnimation(0, 1.0, TimeSpan.FromSeconds(1));
				coc.txtWeather.BeginAnimation(Control.OpacityProperty, doubleAnimation2);
			}

		}

		//Proper Property Wrapping
		public WeatherDocument CurrentConditions
		{
			get { return (WeatherDocument)GetValue(CurrentConditionsProperty); }
			set { SetValue(CurrentConditionsProperty, value); }
		}

		// DependencyProperty backer
		public static readonly DependencyProperty CurrentConditionsProperty =
			DependencyProperty.Register("CurrentConditions", typeof(WeatherDocument),
												 typeof(CornerObjectControl),
												 new FrameworkPropertyMetadata(
												 null, FrameworkPropertyMetadataOptions.AffectsMeasure |
														 	FrameworkPropertyMetadataOptions.AffectsArrange,
														 new PropertyChangedCallback(OnCurrentConditionsChanged)));
		#endregion
		#region Time DependencyProperty
		/// <summary>
		/// The last globe or moon refresh time, used to refresh at most once every
		/// g_nTimeShadeUpdateSeconds. The flag forces a single moon update on the first tick.
		/// </summary>
		private DateTime m_dtLastTimeShadeUpdate = DateTime.UtcNow;
		private bool m_bFirstUpdate = true;

		//Proper Property Wrapping
		public DateTime DateTime
		{
			get { return (DateTime)GetValue(DateTimeProperty); }
			set
			{
				// The weather check below runs only when code assigns through this wrapper,
				// because WPF bindings and animations call SetValue directly. It also needs
				// CornerSettings to be set.
				SetValue(DateTimeProperty, value);

				// Check for Weather Update ticking
				if (TimeZoneVersion.g_bWeatherUnlocked == true &&
					 this.CornerSettings.ThisCornerContent ==
					 CornerObjectSettings.CornerContent.CurrentConditions)
				{	// no need to update weather if we are not using it or it is not displayed
					// Fresh means now is no later than LastWeatherUpdate plus
					// g_nWeatherUpdateSeconds. For example, with a 600-second setting, a document
					// updated 500 seconds ago is kept and one updated 700 seconds ago is reloaded.
					// A null document reloads on every tick.
					if (this.CurrentConditions != null &&
						 DateTime.UtcNow.Ticks <= (this.CurrentConditions.LastWeatherUpdate
						 							+ TimeSpan.FromSeconds(SpaceTimeManager.g_nWeatherUpdateSeconds)).Ticks)
					{
						// This document's weather is still fresh.
					}
					else
					{	// apply a fade out affect on the current conditions info.
						// then load a new current conditions for this city
						FadeOutCurrentConditions();
					}
				}
			}
		}

		// DependencyProperty backer
		public static DependencyProperty DateTimeProperty =
			DependencyProperty.Register("DateTime", typeof(DateTime),
												 typeof(CornerObjectControl),
												 new PropertyMetadata(DateTime.Now,
												 new PropertyChangedCallback(OnDateTimeInvalidated)));

		// called whenever the DateTime property is updated
		private static void OnDateTimeInvalidated(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{	// update the clock displays and the globe or moon with new time

			// Both clocks get every new time. The globe and moon get it on every tick while time
			// is frozen; otherwise they get it only once the throttle interval has passed, so with
			// a 60-second setting and one tick per second they move about once a minute.
			CornerObjectControl cor = (CornerObjectControl)d;
			DateTime dt = (DateTime)e.NewValue;

			cor.clockObject.DateTime = dt;
			cor.countdownClockObject.DateTime = dt;
			if (App.g_ndtFreezeTime.HasValue ||
				 DateTime.UtcNow > cor.m_dtLastTimeShadeUpdate + TimeSpan.FromSeconds
				 (SpaceTimeManager.g_nTimeShadeUpdateSeconds))
			{
				if (App.g_ndtFreezeTime.HasValue)
				{
					// While frozen, the stamp is not updated, so when the freeze ends the next
					// tick refreshes at once if the interval has already passed.
					if (cor.CornerSettings.ThisCornerContent ==
								CornerObjectSettings.CornerContent.Globe)
						cor.globeControl.FreezeTime = App.g_ndtFreezeTime.Value;
					if (cor.CornerSettings.ThisCornerContent ==
								CornerObjectSettings.CornerContent.Moon)
						cor.moonControl.FreezeTime = App.g_ndtFreezeTime.Value;
				}
				else
				{
					// The stamp is set before the controls are updated, which starts the next
					// throttle interval now.
					cor.m_dtLastTimeShadeUpdate = DateTime.UtcNow;
					if (cor.CornerSettings.ThisCornerContent ==
								CornerObjectSettings.CornerContent.Globe)
						cor.globeControl.FreezeTime = dt;
					if (cor.CornerSettings.ThisCornerContent ==
								CornerObjectSettings.CornerContent.Moon)
						cor.moonControl.FreezeTime = dt;
				}
			}

			// The first tick always gives the moon the current time, whatever the mode and
			// throttle.
			if (cor.m_bFirstUpdate)
			{	// need to do this once to handle moon images, after
				// loading real data from file
				cor.moonControl.FreezeTime = dt;
				cor.m_bFirstUpdate = false;
			}
		}
		#endregion
		#region public void FadeOutCurrentConditions()
		// Fade out current conditions display then load new weather data and refresh
		public void FadeOutCurrentConditions()
		{
			if (this.CurrentConditions != null ||
				 this.CurrentConditions == null && !m_bNullSetAlready)
			{	// Start animations
				DoubleAnimation doubleAnimation =
					new DoubleAnimation(1.0, 0, TimeSpan.FromSeconds(.75));
				this.CurrentConditionsIcon.BeginAnimation(Control.OpacityProperty, doubleAnimation);
				DoubleAnimation doubleAnimation2 =
					new DoubleAnimation(1.0, 0, TimeSpan.FromSeconds(.75));
				this.txtWeather.BeginAnimation(Control.OpacityProperty, doubleAnimation2);

				m_bNullSetAlready = true;
			}

			// The timer is created once and reused. Its one-second interval is longer than the
			// 0.75 second fade, so the load starts after the fade has finished. Calling Start
			// again restarts the interval.
			if (m_timerLoadWeatherAfterFadeOut == null)
			{
				m_timerLoadWeatherAfterFadeOut = new System.Windows.Threading.DispatcherTimer();
				m_timerLoadWeatherAfterFadeOut.Interval = TimeSpan.FromSeconds(1.0);
				m_timerLoadWeatherAfterFadeOut.Tick +=
					new EventHandler(m_timerLoadWeatherAfterFadeOut_Tick);
			}
			m_timerLoadWeatherAfterFadeOut.IsEnabled = true;
			m_timerLoadWeatherAfterFadeOut.Start();
		}
		private System.Windows.Threading.DispatcherTimer m_timerLoadWeatherAfterFadeOut;
		private bool m_bNullSetAlready;
		private void m_timerLoadWeatherAfterFadeOut_Tick(object sender, EventArgs e)
		{
			// A one-shot timer: it stops on its first tick until FadeOutCurrentConditions starts
			// it again.
			m_timerLoadWeatherAfterFadeOut.Stop();
			m_timerLoadWeatherAfterFadeOut.IsEnabled = false;

			// Weather can only be looked up for a clock that has an ID.
			if (this.ClockSettings != null && this.ClockSettings.ID != Guid.Empty)
			{

				WeatherDocument wd = App.g_AESpaceTimeData.GetWeatherConditionsByID(this.ClockSettings.ID);
				if (wd != null)
				{
					this.ClockSettings.WeatherRequested = true;
					// Assigning null before the document makes both properties change even when
					// the cache returns the same instance, so the fade-in callback runs.
					this.CurrentConditions = null;
					this.clockObject.CurrentConditions = null;
					this.CurrentConditions = wd;
					this.clockObject.CurrentConditions = wd;
					this.m_bNullSetAlready = false;
				}
				else
				{	// no weather for this city, request it
					// The flag stops a second fetch from starting while one is still pending for
					// this clock.
					if (this.ClockSettings.WeatherRequested == false)
					{
						this.ClockSettings.WeatherRequested = true;
						this.CurrentConditions = null;
						// Start fetcher thread - it will do the callback
						// for us when it completes
						new WeatherFetcher(this, this.ClockSettings);
					}
				}
			}
		}
		#endregion
		private void mainGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The menu is rebuilt on each right-button press, so it reflects current settings and
			// the current clock and countdown lists.
			if (e.RightButton == MouseButtonState.Pressed)
			{
				AddContextMenu();
			}
		}
		#endregion
	}
}
