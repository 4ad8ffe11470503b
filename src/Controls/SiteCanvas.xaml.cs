/*
 * Places one button per map label on a WPF canvas, at screen points the map engine computes from
 * longitude and latitude; the labels come from clock entries of the selected clock group and from
 * free-standing label settings. Assigning ClockSettings rebuilds the buttons, so the map and the
 * free label list must be set before it. Each button gets a context menu whose items, like a plain
 * click, raise bubbling routed events from the canvas that carry the button or a tag built from
 * it. During measure, each label's text is placed around its icon. Fixed-position labels use their
 * stored spot. Auto-placed labels take the first of eight candidate spots that neither overlaps
 * another label nor leaves the canvas, and if that fails, a spiral search with a connector line
 * back to the icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3DTools;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace BraveRel.Controls
{
	public partial class SiteCanvas : Canvas
	{
		/// <summary>
		/// Read on each SetLabelPosition call; when true, the text rectangle is widened by
		/// 1/cos(latitude) and the button's own GlobeScale is set.
		/// </summary>
		private bool m_bGlobeScale = false;
		/// <summary>
		/// Copied into each button only when buttons are built, yet read live by label placement
		/// and edge tests, so existing buttons see a new value only after the next rebuild.
		/// </summary>
		private double m_fZoomFactor = 1;

		public SiteCanvas()
		{
			InitializeComponent();
		}

		/// <summary>
		/// AffectsArrange only asks for a new arrange pass; the change callback does nothing, so a
		/// new map moves no labels until ClockSettings is assigned again.
		/// </summary>
		public static readonly DependencyProperty MapBaseObjectProperty =
			DependencyProperty.Register("MapBaseObject", typeof(BraveRel.MapEngine.MapBase),
			typeof(SiteCanvas),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsArrange,
				new PropertyChangedCallback(OnMapBaseChanged)));

		public BraveRel.MapEngine.MapBase MapBaseObject
		{
			get
			{
				return (BraveRel.MapEngine.MapBase)this.GetValue(MapBaseObjectProperty);
			}
			set
			{
				this.SetValue(MapBaseObjectProperty, value);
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

		private static void OnMapBaseChanged(DependencyObject obj,
			DependencyPropertyChangedEventArgs args)
		{
		}

		/// <summary>
		/// The default DateTime.Now is evaluated once, when the property is registered, so an unset
		/// canvas reports the time the type was first used rather than the current time.
		/// </summary>
		public static DependencyProperty DateTimeProperty =
			DependencyProperty.Register("DateTime", typeof(DateTime), typeof(SiteCanvas),
				new PropertyMetadata(System.DateTime.Now, OnDateTimeInvalidated));

		public DateTime DateTime
		{
			get
			{
				return (DateTime)GetValue(DateTimeProperty);
			}
			set
			{
				SetValue(DateTimeProperty, value);
			}
		}

		/// <summary>
		/// Pushes the new time to each child whose runtime type is exactly SiteLabelButton; the
		/// type equality test would skip a subclass of it.
		/// </summary>
		private static void OnDateTimeInvalidated(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			SiteCanvas objSender = (SiteCanvas)d;
			DateTime dtCurrent = (DateTime)e.NewValue;
			foreach (UIElement uie in objSender.Children)
			{
				if (uie.GetType() == typeof(SiteLabelButton))
				{
					SiteLabelButton slb = (SiteLabelButton)uie;
					slb.DateTime = dtCurrent;
				}
			}
		}

		/// <summary>
		/// Assigning a list rebuilds all label buttons through AddSiteLabels; the list may hold
		/// clocks of every group, but only the selected group's clocks are drawn.
		/// </summary>
		public static readonly DependencyProperty ClockSettingsProperty =
			DependencyProperty.Register("ClockSettings", typeof(List<ClockSettings>), typeof(SiteCanvas),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsArrange,
				new PropertyChangedCallback(OnClockSettingsChanged)));

		public List<ClockSettings> ClockSettings
		{
			get
			{
				return (List<ClockSettings>)GetValue(ClockSettingsProperty);
			}
			set
			{
				SetValue(ClockSettingsProperty, value);
			}
		}

		private static void OnClockSettingsChanged(DependencyObject obj,
			DependencyPropertyChangedEventArgs args)
		{
			SiteCanvas objSender = obj as SiteCanvas;
			objSender.AddSiteLabels();
		}

		/// <summary>
		/// Labels that have no clock. The change callback does nothing, so this list is read only
		/// when ClockSettings next changes.
		/// </summary>
		public static readonly DependencyProperty SiteLabelSettingsArrayProperty =
			DependencyProperty.Register("SiteLabelSettingsArray", typeof(List<SiteLabelSettings>), typeof(SiteCanvas),
			new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsArrange,
				new PropertyChangedCallback(OnSiteLabelSettingsArrayChanged)));

		public List<SiteLabelSettings> SiteLabelSettingsArray
		{
			get
			{
				return (List<SiteLabelSettings>)GetValue(SiteLabelSettingsArrayProperty);
			}
			set
			{
				SetValue(SiteLabelSettingsArrayProperty, value);
			}
		}

		private static void OnSiteLabelSettingsArrayChanged(DependencyObject obj,
			DependencyPropertyChangedEventArgs args)
		{
		}

		/// <summary>
		/// All six events bubble from the canvas itself, and the payload travels as the event's
		/// Source: a menu Tag, a button, or, for DeleteLabel, a Guid.
		/// </summary>
		public static readonly RoutedEvent TimeDiffGroupEvent =
			EventManager.RegisterRoutedEvent("TimeDiffGroup", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(SiteCanvas));

		public event RoutedEventHandler TimeDiffGroup
		{
			add { AddHandler(TimeDiffGroupEvent, value); }
			remove { RemoveHandler(TimeDiffGroupEvent, value); }
		}

		public static readonly RoutedEvent TimeDiffEvent =
			EventManager.RegisterRoutedEvent("TimeDiff", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(SiteCanvas));

		public event RoutedEventHandler TimeDiff
		{
			add { AddHandler(TimeDiffEvent, value); }
			remove { RemoveHandler(TimeDiffEvent, value); }
		}

		public static readonly RoutedEvent MoreInfoEvent =
			EventManager.RegisterRoutedEvent("MoreInfo", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(SiteCanvas));

		public event RoutedEventHandler MoreInfo
		{
			add { AddHandler(MoreInfoEvent, value); }
			remove { RemoveHandler(MoreInfoEvent, value); }
		}

		public static readonly RoutedEvent WeatherEvent =
			EventManager.RegisterRoutedEvent("Weather", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(SiteCanvas));

		public event RoutedEventHandler Weather
		{
			add { AddHandler(WeatherEvent, value); }
			remove { RemoveHandler(WeatherEvent, value); }
		}

		public static readonly RoutedEvent EditLabelEvent =
			EventManager.RegisterRoutedEvent("EditLabel", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(SiteCanvas));

		public event RoutedEventHandler EditLabel
		{
			add { AddHandler(EditLabelEvent, value); }
			remove { RemoveHandler(EditLabelEvent, value); }
		}

		public static readonly RoutedEvent DeleteLabelEvent =
			EventManager.RegisterRoutedEvent("DeleteLabel", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(SiteCanvas));

		public event RoutedEventHandler DeleteLabel
		{
			add { AddHandler(DeleteLabelEvent, value); }
			remove { RemoveHandler(DeleteLabelEvent, value); }
		}

		/// <summary>
		/// Builds the button's right-click menu. Every item's text names the label, and each item
		/// that acts carries the button, or a MenuTagInfo built with it, in Tag for the click
		/// handlers to forward.
		/// </summary>
		private void AddSiteLabelContextMenu(SiteLabelButton slb)
		{
			try
			{
				ContextMenu cm = new ContextMenu();
				MenuItem mi0 = new MenuItem();
				TextBlock tb0 = new TextBlock();
				tb0.Inlines.Add(new Bold(new Run("More information on ")));
				tb0.Inlines.Add(new Bold(new Italic(new Run(slb.SiteLabelSettings.SiteLabel))));
				mi0.Header = tb0;
				mi0.Tag = slb;
				mi0.Click += new RoutedEventHandler(miMoreInfo_Click);
				cm.Items.Add(mi0);
				// Time difference between 'Dallas' and...
				MenuItem mi1 = new MenuItem();
				TextBlock tb1 = new TextBlock();
				tb1.Inlines.Add(new Run("Time difference between "));
				tb1.Inlines.Add(new Italic(new Run(slb.SiteLabelSettings.SiteLabel)));
				tb1.Inlines.Add(new Run(" and..."));
				mi1.Header = tb1;
				cm.Items.Add(mi1);
				// 'Select Group'
				MenuItem miSG = new MenuItem();
				miSG.Header = "Select clock from group";
				mi1.Items.Add(miSG);
				// Clocks come from the application's global data, not from this canvas's
				// ClockSettings, and the whole list is scanned once per group name, so each clock
				// lands under its own group; a group with no clocks gets an empty submenu.
				foreach (String sClockGroup in App.g_AESpaceTimeData.ClockGroupNames)
				{
					MenuItem miNCG = new MenuItem();
					miNCG.Header = sClockGroup;
					miSG.Items.Add(miNCG);
					List<ClockSettings> lc = App.g_AESpaceTimeData.ClockSettings;
					for (int nClockCount = 0; nClockCount < lc.Count; nClockCount++)
					{
						ClockSettings cs = lc[nClockCount];
						if (cs.GroupName == sClockGroup)
						{
							MenuItem miNC = new MenuItem();
							miNC.Header = cs.City.CityName;
							miNC.Click += new RoutedEventHandler(miTimeDiff_Click);
							// The clock ID goes in as a string, paired with the button the menu
							// belongs to.
							miNC.Tag = new MenuTagInfo(cs.ID.ToString(), slb);
							miNCG.Items.Add(miNC);
						}
					}
				}
				// Time difference between 'Dallas' and this group...
				MenuItem mi2 = new MenuItem();
				TextBlock tb2 = new TextBlock();
				tb2.Inlines.Add(new Run("Time difference between "));
				tb2.Inlines.Add(new Italic(new Run(slb.SiteLabelSettings.SiteLabel)));
				tb2.Inlines.Add(new Run(" and this group..."));
				mi2.Header = tb2;
				cm.Items.Add(mi2);
				// 'Select Group'
				MenuItem miSG1 = new MenuItem();
				miSG1.Header = "Select clock group";
				mi2.Items.Add(miSG1);
				foreach (String sClockGroup1 in App.g_AESpaceTimeData.ClockGroupNames)
				{
					MenuItem miNCG1 = new MenuItem();
					miNCG1.Header = sClockGroup1;
					// Here the first MenuTagInfo value is the group name, not a clock ID.
					miNCG1.Tag = new MenuTagInfo(sClockGroup1, slb);
					miNCG1.Click += new RoutedEventHandler(miTimeDiffGroup_Click);
					miSG1.Items.Add(miNCG1);
				}
				// The weather item depends on this global flag at the moment the menu is built; a
				// later change does not touch existing menus.
				if (BraveRel.Tools.TimeZoneVersion.g_bWeatherUnlocked)
				{
					MenuItem mi4 = new MenuItem();
					TextBlock tb4 = new TextBlock();
					tb4.Inlines.Add(new Run("Local weather in "));
					tb4.Inlines.Add(new Italic(new Run(slb.SiteLabelSettings.SiteLabel)));
					mi4.Header = tb4;
					mi4.Tag = slb;
					mi4.Click += new RoutedEventHandler(miWeather_Click);
					cm.Items.Add(mi4);
				}
				cm.Items.Add(new Separator());
				MenuItem mi3 = new MenuItem();
				TextBlock tb3 = new TextBlock();
				tb3.Inlines.Add(new Run("Edit map label for "));
				tb3.Inlines.Add(new Italic(new Run(slb.SiteLabelSettings.SiteLabel)));
				mi3.Header = tb3;
				mi3.Tag = slb;
				mi3.Click += new RoutedEventHandler(miEdit_Click);
				cm.Items.Add(mi3);
				MenuItem mi5 = new MenuItem();
				TextBlock tb5 = new TextBlock();
				tb5.Inlines.Add(new Run("Remove "));
				tb5.Inlines.Add(new Italic(new Run(slb.SiteLabelSettings.SiteLabel)));
				mi5.Header = tb5;
				mi5.Tag = slb;
				mi5.Click += new RoutedEventHandler(miRemove_Click);
				cm.Items.Add(mi5);
				// Assigned last, so an exception anywhere above is swallowed and leaves the button
				// with no context menu rather than a partial one.
				slb.ContextMenu = cm;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Forwards the MenuTagInfo holding the group name and the button.
		/// </summary>
		private void miTimeDiffGroup_Click(Object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem; 
			this.RaiseEvent(new RoutedEventArgs(TimeDiffGroupEvent, mi.Tag));
		}

		/// <summary>
		/// Forwards the MenuTagInfo holding the clock ID string and the button.
		/// </summary>
		private void miTimeDiff_Click(Object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			this.RaiseEvent(new RoutedEventArgs(TimeDiffEvent, mi.Tag));
		}

		/// <summary>
		/// A clock tied to the label takes precedence. When one is found, only the clock is removed
		/// and the event carries the clock ID. Otherwise the free label is removed and the event
		/// carries the label ID. The lists are changed in place, so the properties report no change
		/// and labels are not rebuilt here. A clock's own ID finds it too, label or not.
		/// </summary>
		public void RemoveCityAndClock(Guid labelID, bool bAskFirst)
		{
			List<ClockSettings> listClock = (List<ClockSettings>)GetValue(ClockSettingsProperty);
			List<SiteLabelSettings> listSettings = (List<SiteLabelSettings>)GetValue(SiteLabelSettingsArrayProperty);
			// With either list missing, nothing is removed and no dialog appears.
			if ((listClock == null) || (listSettings == null))
				return;
			bool bFound = false;
			Int32 nMatchClock = -1;
			Guid clockID = Guid.Empty;
			Int32 nMatchSettings = -1;
			// The first clock whose own ID or whose label's ID matches wins; later matches stay in
			// the list.
			for (int n = 0; n < listClock.Count; n++)
			{
				ClockSettings cs = listClock[n];
				if (cs.ID == labelID || (cs.LabelSettings != null && cs.LabelSettings.LabelID == labelID))
				{
					nMatchClock = n;
					clockID = cs.ID;
					bFound = true;
					break;
				}
			}
			// Searched even when a clock matched, but used only when none did.
			for (int n = 0; n < listSettings.Count; n++)
			{
				SiteLabelSettings sls = listSettings[n];
				if (sls.LabelID == labelID)
				{
					nMatchSettings = n;
					break;
				}
			}
			if (bAskFirst)
			{
				if (bFound)
				{
					MessageBoxResult res = MessageBox.Show("Are you sure you want to delete the selected site label from the map and its corresponding clock from the clock tray?", "Delete map label and clock", MessageBoxButton.YesNo, MessageBoxImage.Warning);
					if (res == MessageBoxResult.Yes)
					{
						if (nMatchClock != -1)
						{
							listClock.RemoveAt(nMatchClock);
							this.RaiseEvent(new RoutedEventArgs(DeleteLabelEvent, clockID));
						}
					}
				}
				else
				{
					// This dialog appears even when no free label matches; Yes then removes
					// nothing and raises no event.
					MessageBoxResult res = MessageBox.Show("Are you sure you want to delete the selected site label from the map?", "Delete map label", MessageBoxButton.YesNo, MessageBoxImage.Warning);
					if (res == MessageBoxResult.Yes)
					{
						if (nMatchSettings != -1)
						{
							listSettings.RemoveAt(nMatchSettings);
							this.RaiseEvent(new RoutedEventArgs(DeleteLabelEvent, labelID));
						}
					}
				}
			}
			else
			{
				if (bFound)
				{
					listClock.RemoveAt(nMatchClock);
					this.RaiseEvent(new RoutedEventArgs(DeleteLabelEvent, clockID));
				}
				else if (nMatchSettings != -1)
				{
					listSettings.RemoveAt(nMatchSettings);
					this.RaiseEvent(new RoutedEventArgs(DeleteLabelEvent, labelID));
				}
			}
		}

		private void miRemove_Click(Object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			// Tag is the button stored when the menu was built; this path always asks for
			// confirmation.
			SiteLabelButton slb = (SiteLabelButton)mi.Tag;
			RemoveCityAndClock(slb.SiteLabelSettings.LabelID, true);
		}


		private void miEdit_Click(Object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			this.RaiseEvent(new RoutedEventArgs(EditLabelEvent, mi.Tag));
		}

		private void miMoreInfo_Click(Object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			this.RaiseEvent(new RoutedEventArgs(MoreInfoEvent, mi.Tag));
		}

		private void miWeather_Click(Object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			this.RaiseEvent(new RoutedEventArgs(WeatherEvent, mi.Tag));
		}

		/// <summary>
		/// A plain click raises the same MoreInfo event as the first menu item, with the button as
		/// Source.
		/// </summary>
		private void slb_Click(Object sender, RoutedEventArgs e)
		{
			this.RaiseEvent(new RoutedEventArgs(MoreInfoEvent, sender));
		}

		/// <summary>
		/// Rebuilds the buttons from the current lists; nothing is built while no map is set.
		/// </summary>
		protected void AddSiteLabels()
		{
			BraveRel.MapEngine.MapBase map =
			  (BraveRel.MapEngine.MapBase)GetValue(MapBaseObjectProperty);
			List<ClockSettings> listClock =
			  (List<ClockSettings>)GetValue(ClockSettingsProperty);
			List<SiteLabelSettings> listSettings =
			  (List<SiteLabelSettings>)GetValue(SiteLabelSettingsArrayProperty);

			if ((map != null) && (listClock != null))
			{
				// Children are cleared only here, so with no clock list the free labels are
				// appended to whatever children are already present.
				this.Children.Clear();
				foreach (ClockSettings clockSettings in listClock)
				{
					// The selected group name is read from user settings at rebuild time; clocks
					// of other groups get no button.
					if (clockSettings.GroupName == BraveRel.Properties.Settings.Default.SelectedClockGroupName)
					{
						SiteLabelButton slb = new SiteLabelButton();
						slb.ZoomFactor = m_fZoomFactor;
						// A clock without its own label gets one made from its city, with a fresh
						// Guid, stored back on the clock so later rebuilds and RemoveCityAndClock
						// find the same ID.
						if (clockSettings.LabelSettings == null)
						{
							SiteLabelSettings sls = new SiteLabelSettings();
							sls.SiteLabel = clockSettings.City.CityName;
							sls.LabelID = Guid.NewGuid();
							sls.Latitude = clockSettings.City.Latitude;
							sls.Longitude = clockSettings.City.Longitude;
							slb.SiteLabelSettings = sls;
							clockSettings.LabelSettings = sls;
						}
						else
						{
							slb.SiteLabelSettings = clockSettings.LabelSettings;
						}
						// FindResource throws when a named template or style is missing; only
						// clock labels have their template and style set here.
						slb.SiteLabelSymbolTemplate = (ControlTemplate)
						  FindResource(slb.MasterStyle.SymbolTemplateName);
						slb.Style = (Style)
						  FindResource(slb.MasterStyle.ButtonTemplateName);
						double x = 0;
						double y = 0;
						// GeoToScreen takes longitude before latitude and writes the screen point
						// through the ref arguments; that point becomes the label's anchor
						// (LogicalX, LogicalY) and its canvas position.
						map.GeoToScreen(clockSettings.LabelSettings.Longitude,
						  clockSettings.LabelSettings.Latitude, ref x, ref y);
						slb.LogicalX = x;
						slb.LogicalY = y;
						Canvas.SetLeft(slb, x);
						Canvas.SetTop(slb, y);
						AddSiteLabelContextMenu(slb);
						slb.Click += new RoutedEventHandler(slb_Click);
						Children.Add(slb);
					}
				}
			}

			// Free labels come after clock labels in Children, so every placement pass handles
			// them later.
			if ((map != null) && (listSettings != null))
			{
				foreach (SiteLabelSettings siteLabelSettings in listSettings)
				{
					SiteLabelButton slb = new SiteLabelButton();
					slb.ZoomFactor = m_fZoomFactor;
					slb.SiteLabelSettings = siteLabelSettings;
					double x = 0;
					double y = 0;
					map.GeoToScreen(siteLabelSettings.Longitude,
					  siteLabelSettings.Latitude, ref x, ref y);
					slb.LogicalX = x;
					slb.LogicalY = y;
					Canvas.SetLeft(slb, x);
					Canvas.SetTop(slb, y);
					AddSiteLabelContextMenu(slb);
					slb.Click += new RoutedEventHandler(slb_Click);
					Children.Add(slb);
				}
			}
		}

		protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
		{
			// Children are measured only once the canvas has a nonzero actual size; placement
			// below runs either way.
			if ((this.ActualHeight > 0) && (this.ActualWidth > 0))
			{
				foreach (SiteLabelButton slb in Children)
				{
					slb.Measure(new System.Windows.Size(
					  Double.PositiveInfinity, Double.PositiveInfinity));
				}
			}

			// Resets each label's text to the icon's lower-right corner and clears Overlaps before
			// any placement.
			InitializeLabelPositions();

			// Fixed-position labels are placed first, so the auto-placed labels checked after them
			// see the fixed labels' final text rectangles.
			foreach (SiteLabelButton slb in Children)
			{
				if (!slb.SiteLabelSettings.UseAutoLabelPlacement)
					SetLabelPosition(slb);
			}
			foreach (SiteLabelButton slb in Children)
			{
				if (slb.SiteLabelSettings.UseAutoLabelPlacement)
					SetLabelPosition(slb);
			}
			// Four more passes retry auto labels still flagged as overlapping: each was checked
			// against other labels' bounds as they stood then, and may find room once those have
			// moved.
			foreach (SiteLabelButton slb in Children)
			{
				if (slb.Overlaps && slb.SiteLabelSettings.UseAutoLabelPlacement)
					SetLabelPosition(slb);
			}
			foreach (SiteLabelButton slb in Children)
			{
				if (slb.Overlaps && slb.SiteLabelSettings.UseAutoLabelPlacement)
					SetLabelPosition(slb);
			}
			foreach (SiteLabelButton slb in Children)
			{
				if (slb.Overlaps && slb.SiteLabelSettings.UseAutoLabelPlacement)
					SetLabelPosition(slb);
			}
			foreach (SiteLabelButton slb in Children)
			{
				if (slb.Overlaps && slb.SiteLabelSettings.UseAutoLabelPlacement)
					SetLabelPosition(slb);
			}
			// Reports the current size, so the canvas neither grows nor shrinks to fit its labels.
			return new System.Windows.Size(this.ActualWidth, this.ActualHeight);
		}

		protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
		{
			return base.ArrangeOverride(arrangeBounds);
		}

		/// <summary>
		/// Returns the first child, in Children order, whose icon or text size, laid out as a
		/// rectangle starting at the label's anchor, contains the point, or null when none does.
		/// Only the sizes of IconBounds and TextBounds are used, not their offsets.
		/// </summary>
		public SiteLabelButton SiteLabelHitTest(Point ptClick)
		{
			foreach (SiteLabelButton slb in Children)
			{
				Rect rectIcon = new Rect(
					slb.LogicalX,
					slb.LogicalY,
					slb.IconBounds.Width,
					slb.IconBounds.Height);
				if (rectIcon.Contains(ptClick))
				{
					return slb;
				}

				Rect rectText = new Rect(
					slb.LogicalX,
					slb.LogicalY,
					slb.TextBounds.Width,
					slb.TextBounds.Height);
				if (rectText.Contains(ptClick))
				{
					return slb;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: a 10x10 icon and 40x12 text give IconBounds (-5,-5,10,10) and TextBounds
		/// (5,5,40,12), both relative to the anchor; only the sizes carry over from the previous
		/// layout.
		/// </summary>
		private void InitializeLabelPositions()
		{
			foreach (SiteLabelButton slb in Children)
			{
				slb.IconBounds = new Rect(-slb.IconBounds.Width / 2,
				  -slb.IconBounds.Height / 2,
				  slb.IconBounds.Width, slb.IconBounds.Height);
				slb.TextBounds = new Rect(
				  slb.IconBounds.Right,
				  slb.IconBounds.Bottom,
				  slb.TextBounds.Width,
				  slb.TextBounds.Height);
				slb.Overlaps = false;
			}
		}

		/// <summary>
		/// Compares rect, in canvas coordinates, with every other label's icon and text rectangles
		/// moved to canvas coordinates and grown by 5 on each side: icon (-5,-5,10,10) at anchor
		/// (100,100) becomes (90,90,20,20). Labels sharing the current LabelID are skipped. The
		/// result is also stored in slbCurrent.Overlaps, which later steps read.
		/// </summary>
		private bool CheckForOverlap(SiteLabelButton slbCurrent, Rect rect)
		{
			foreach (SiteLabelButton slb in Children)
			{
				if (slb.SiteLabelSettings.LabelID != slbCurrent.SiteLabelSettings.LabelID)
				{
					Rect rectIconDevice = new Rect(
						slb.IconBounds.Left + slb.LogicalX,
						slb.IconBounds.Top + slb.LogicalY,
						slb.IconBounds.Width,
						slb.IconBounds.Height);
					rectIconDevice.Inflate(5, 5);
					if (rectIconDevice.IntersectsWith(rect))
					{
						return slbCurrent.Overlaps = true;
					}

					Rect rectTextDevice = new Rect(
						slb.TextBounds.Left + slb.LogicalX,
						slb.TextBounds.Top + slb.LogicalY,
						slb.TextBounds.Width,
						slb.TextBounds.Height);
					rectTextDevice.Inflate(5, 5);
					if (rectTextDevice.IntersectsWith(rect))
					{
						return slbCurrent.Overlaps = true;
					}
				}
			}
			return slbCurrent.Overlaps = false;
		}

		/// <summary>
		/// True when rect sticks out past any edge of rectControl; lying exactly on an edge counts
		/// as inside.
		/// </summary>
		private bool CheckForEdgeOverflow(Rect rect, Rect rectControl)
		{
			if ((rect.Right > rectControl.Right) ||
				(rect.Left < rectControl.Left) ||
				(rect.Bottom > rectControl.Bottom) ||
				(rect.Top < rectControl.Top))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves rect from its start, with top-left at the icon's lower-right corner, to the stored
		/// LabelPosition, and returns that position unchanged. Example with a 10x10 icon at anchor
		/// (100,100) and 40x12 text: start (105,105); Right moves up 6+5 to (105,94), centring the
		/// text on the icon's row; UpperLeft moves by (-50,-22) to (55,83), ending at the icon's
		/// top-left corner.
		/// </summary>
		SiteLabelSettings.SiteLabelPosition ForceLabelPosition(ref Rect rect,
			SiteLabelButton slb)
		{
			switch (slb.SiteLabelSettings.LabelPosition)
			{
				case SiteLabelSettings.SiteLabelPosition.LowerRight:
					rect.Location = new Point(slb.LogicalX + slb.IconBounds.Width / 2.0,
						slb.LogicalY + slb.IconBounds.Height / 2.0);
					break;
				case SiteLabelSettings.SiteLabelPosition.Right:
					rect.Offset(0, -(rect.Height / 2.0 + slb.IconBounds.Height / 2.0));
					break;
				case SiteLabelSettings.SiteLabelPosition.UpperRight:
					rect.Offset(0, -(rect.Height + slb.IconBounds.Height ));
					break;
				case SiteLabelSettings.SiteLabelPosition.UpperMiddle:
					rect.Offset(-rect.Width / 2.0 - slb.IconBounds.Width / 2.0,
						-(rect.Height + slb.IconBounds.Height));
					break;
				case SiteLabelSettings.SiteLabelPosition.UpperLeft:
					rect.Offset(-(rect.Width + slb.IconBounds.Width),
					  -(rect.Height + slb.IconBounds.Height));
					break;
				case SiteLabelSettings.SiteLabelPosition.Left:
					rect.Offset(-(rect.Width + slb.IconBounds.Width),
					  -(rect.Height / 2.0 + slb.IconBounds.Height / 2.0));
					break;
				case SiteLabelSettings.SiteLabelPosition.LowerLeft:
					rect.Offset(-(rect.Width + slb.IconBounds.Width), 0);
					break;
				case SiteLabelSettings.SiteLabelPosition.LowerMiddle:
					rect.Offset(-rect.Width / 2.0 - slb.IconBounds.Width / 2.0, 0);
					break;
				case SiteLabelSettings.SiteLabelPosition.Middle:
					rect.Offset(-rect.Width / 2.0 - slb.IconBounds.Width / 2.0,
					  -(rect.Height / 2.0 + slb.IconBounds.Height / 2.0));
					break;
			}
			return slb.SiteLabelSettings.LabelPosition;
		}

		/// <summary>
		/// Tries the candidate spots in a fixed order, each reached by moving rect on from the
		/// previous one: LowerRight (start), Right, UpperRight, UpperLeft, UpperMiddle, Left,
		/// LowerMiddle, LowerLeft. It returns the first that neither overlaps nor overflows. In the
		/// 10x10 icon and 40x12 text example the top-left corners run (105,105), (105,94),
		/// (105,83), (55,83), (80,83), (55,94), (80,105), (55,105).
		/// </summary>
		private SiteLabelSettings.SiteLabelPosition FindLabelPosition(ref Rect rect,
			SiteLabelButton slbCurrent)
		{
			if (slbCurrent.SiteLabelSettings.UseAutoLabelPlacement == false)
			{
				return ForceLabelPosition(ref rect, slbCurrent);
			}
			
			Rect rectOrig = new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
			// Edges are tested in unzoomed units: at ZoomFactor 2 an 800x600 canvas is checked as
			// 400x300.
			Rect rectControl = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
			if (this.ZoomFactor != 1.0)
			{
				rectControl = new Rect(0, 0, this.ActualWidth / ZoomFactor, this.ActualHeight / ZoomFactor);
			}

			// CheckForOverlap always runs first in each test, so Overlaps always holds the overlap
			// result for the last spot tried.
			if (CheckForOverlap(slbCurrent, rect) ||
			  CheckForEdgeOverflow(rect, rectControl))
			{
				rect.Offset(0,
					-(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
				if (CheckForOverlap(slbCurrent, rect) ||
				  CheckForEdgeOverflow(rect, rectControl))
				{
					rect.Offset(0,
					  -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
					if (CheckForOverlap(slbCurrent, rect) ||
					  CheckForEdgeOverflow(rect, rectControl))
					{
						rect.Offset(-(rect.Width + slbCurrent.IconBounds.Width), 0);
						if (CheckForOverlap(slbCurrent, rect) ||
						  CheckForEdgeOverflow(rect, rectControl))
						{
							rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 0);
							if (CheckForOverlap(slbCurrent, rect) ||
								CheckForEdgeOverflow(rect, rectControl))
							{
								rect.Offset(-(rect.Width / 2 + slbCurrent.IconBounds.Width / 2),
								  rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
								if (CheckForOverlap(slbCurrent, rect) ||
									CheckForEdgeOverflow(rect, rectControl))
								{
									rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2,
										rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
									if (CheckForOverlap(slbCurrent, rect) ||
										CheckForEdgeOverflow(rect, rectControl))
									{
										rect.Offset(-(rect.Width / 2 + slbCurrent.IconBounds.Width / 2), 0);
										if (!CheckForOverlap(slbCurrent, rect) &&
											!CheckForEdgeOverflow(rect, rectControl))
										{
											return SiteLabelSettings.SiteLabelPosition.LowerLeft;
										}
										// Force label
										rect = rectOrig;
										// All eight spots failed and rect is back at the start. If
										// the start overflows an edge, the stored position is
										// mirrored through the icon by replaying the cascade's
										// moves, so stored LowerRight becomes UpperLeft and stored
										// Left becomes Right. Middle, and a start inside the
										// canvas, fall back to LowerRight at the start spot.
										// Overlaps keeps the LowerLeft result, which decides the
										// spiral search.
										if (CheckForEdgeOverflow(rect, rectControl))
										{
											switch (slbCurrent.SiteLabelSettings.LabelPosition)
											{
												case SiteLabelSettings.SiteLabelPosition.LowerRight:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(-(rect.Width + slbCurrent.IconBounds.Width), 0);
													return SiteLabelSettings.SiteLabelPosition.UpperLeft;
												case SiteLabelSettings.SiteLabelPosition.Right:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(-(rect.Width + slbCurrent.IconBounds.Width), 0);
													rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 0);
													rect.Offset(-(rect.Width / 2 + slbCurrent.IconBounds.Width / 2),
														rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
													return SiteLabelSettings.SiteLabelPosition.Left;
												case SiteLabelSettings.SiteLabelPosition.UpperRight:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(-(rect.Width + slbCurrent.IconBounds.Width), 0);
													rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 0);
													rect.Offset(-(rect.Width / 2 + slbCurrent.IconBounds.Width / 2),
														rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
													rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 
														rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
													rect.Offset(-(rect.Width / 2 + slbCurrent.IconBounds.Width / 2), 0);
													return SiteLabelSettings.SiteLabelPosition.LowerLeft;
												case SiteLabelSettings.SiteLabelPosition.UpperMiddle:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(-(rect.Width + slbCurrent.IconBounds.Width), 0);
													rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 0);
													rect.Offset(-(rect.Width / 2 + slbCurrent.IconBounds.Width / 2),
														rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
													rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 
													  rect.Height / 2 + slbCurrent.IconBounds.Height / 2);
													return SiteLabelSettings.SiteLabelPosition.LowerMiddle;
												case SiteLabelSettings.SiteLabelPosition.UpperLeft:
													return SiteLabelSettings.SiteLabelPosition.LowerRight;
												case SiteLabelSettings.SiteLabelPosition.Left:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													return SiteLabelSettings.SiteLabelPosition.Right;
												case SiteLabelSettings.SiteLabelPosition.LowerLeft:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													return SiteLabelSettings.SiteLabelPosition.UpperRight;
												case SiteLabelSettings.SiteLabelPosition.LowerMiddle:
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(0, -(rect.Height / 2 + slbCurrent.IconBounds.Height / 2));
													rect.Offset(-(rect.Width + slbCurrent.IconBounds.Width), 0);
													rect.Offset(rect.Width / 2 + slbCurrent.IconBounds.Width / 2, 0);
													return SiteLabelSettings.SiteLabelPosition.UpperMiddle;
											}
										}
										return SiteLabelSettings.SiteLabelPosition.LowerRight;
									}
									else
									{
										return SiteLabelSettings.SiteLabelPosition.LowerMiddle;
									}
								}
								else
								{
									return SiteLabelSettings.SiteLabelPosition.Left;
								}
							}
							else
							{
								return SiteLabelSettings.SiteLabelPosition.UpperMiddle;
							}
						}
						else
						{
							return SiteLabelSettings.SiteLabelPosition.UpperLeft;
						}
					}
					else
					{
						return SiteLabelSettings.SiteLabelPosition.UpperRight;
					}
				}
				else
				{
					return SiteLabelSettings.SiteLabelPosition.Right;
				}
			}
			return SiteLabelSettings.SiteLabelPosition.LowerRight;
		}

		/// <summary>
		/// Centres a text-sized rect on the anchor plus PositionVector: anchor (100,100), vector
		/// (-24,0) and 40x12 text give (56,94). Overlaps ends true if the rect hits another label
		/// or passes the canvas's actual size.
		/// </summary>
		private void TestVectorPosition(ref Rect rect, SiteLabelButton slbCurrent)
		{
			Rect rectControl = new Rect(0, 0, ActualWidth, ActualHeight);
			
			rect.X = slbCurrent.PositionVector.X + slbCurrent.LogicalX - slbCurrent.TextBounds.Width / 2;
			rect.Y = slbCurrent.PositionVector.Y + slbCurrent.LogicalY - slbCurrent.TextBounds.Height / 2;
			CheckForOverlap(slbCurrent, rect);

			if (CheckForEdgeOverflow(rect, rectControl))
			{
				slbCurrent.Overlaps = true;
			}
		}

		private void HideConnector(SiteLabelButton slb)
		{
			// Looks the connector up by name in the button's template; when the template has none,
			// nothing changes.
			Line lineConnector = (Line)slb.Template.FindName("lineConnector", slb);
			if (lineConnector != null)
			{
				lineConnector.Opacity = 0;
			}
		}

		/// <summary>
		/// Places one label's text. It finds a spot with FindLabelPosition and, while the label
		/// still overlaps, searches outward on a spiral, then stores the result in TextBounds
		/// relative to the anchor. Exceptions are swallowed, so MeasureOverride goes on with the
		/// next label.
		/// </summary>
		public void SetLabelPosition(SiteLabelButton slb)
		{
			try
			{
				double fScale = 1.0;
				// At latitude 60° the cosine is 0.5, so a 40-wide text is tested as 80 wide.
				if (m_bGlobeScale)
				{
					slb.GlobeScale = true;
					fScale =
					  1.0 / Math.Cos(slb.SiteLabelSettings.Latitude * BraveRel.ProjectionEngine.ProjUtil.DEG_TO_RAD);
				}
				// Start spot: top-left at the icon's lower-right corner, as in
				// InitializeLabelPositions but in canvas coordinates.
				Rect rect =
				  new Rect((slb.LogicalX + slb.IconBounds.Width / 2),
				  slb.LogicalY + slb.IconBounds.Height / 2,
				  slb.TextBounds.Width * fScale, slb.TextBounds.Height);
				SiteLabelSettings.SiteLabelPosition position =
					FindLabelPosition(ref rect, slb);
				if (slb.Overlaps)
				{
					// Spiral search. The vector starts 20 left of the anchor and grows by 1.2
					// before each round, so radii run 24, 28.8 and so on, up to about 767 in round
					// 20. Within a round it turns by -1° per step for up to 360 steps. The first
					// free spot ends the search; if none is found, rect stays at the last spot
					// tried.
					slb.PositionVector = new Vector(-20, 0);
					Double inc = MathUtils.DegreesToRadians(-1);
					Double incScale = 1.2;
					for (int nScale = 1; nScale <= 20; nScale++)
					{
						slb.PositionVector *= incScale;
						for (int n = 0; n < 360; n++)
						{
							double _x = Math.Cos(inc) * slb.PositionVector.X -
							  Math.Sin(inc) * slb.PositionVector.Y;
							double _y = Math.Sin(inc) * slb.PositionVector.X +
							  Math.Cos(inc) * slb.PositionVector.Y;
							slb.PositionVector = new Vector(_x, _y);
							TestVectorPosition(ref rect, slb);
							if (slb.Overlaps == false)
							{
								Trace.WriteLine(slb.SiteLabelSettings.SiteLabel +
								  ", n: " + n.ToString() + ", nScale: " + nScale.ToString());
								break;
							}
						}
						if (slb.Overlaps == false)
						{
							break;
						}
					}

					// Kept relative to the anchor so the next layout pass can rebuild canvas
					// coordinates from LogicalX and LogicalY.
					slb.TextBounds = new Rect(
					  rect.Left - slb.LogicalX, rect.Top - slb.LogicalY,
					  rect.Width, rect.Height);
					// Connector coordinates are measured from the text's top-left corner: the line
					// starts at the anchor and ends at the text's horizontal middle, half a font
					// size below its vertical middle. TextBounds (30,-40,60,14) with FontSize 12
					// gives (-30,40) to (30,13).
					Line lineConnector = (Line)slb.Template.FindName("lineConnector", slb);
					if (lineConnector != null)
					{
						lineConnector.X1 = slb.TextBounds.Left * -1;
						lineConnector.Y1 = slb.TextBounds.Top * -1;
						lineConnector.X2 = slb.TextBounds.Left +
							slb.TextBounds.Width / 2 + slb.TextBounds.Left * -1;
						lineConnector.Y2 = slb.TextBounds.Top +
							slb.TextBounds.Height / 2 + slb.TextBounds.Top * -1 +
							slb.FontSize / 2;
							lineConnector.StrokeEndLineCap = PenLineCap.Round;
					}
				}
				else
				{
					// No spiral was needed, so the connector line is made transparent.
					HideConnector(slb);
					// Nudges the found spot by fixed amounts per position; fOffset is 15% of the
					// icon width and changes sign at any zoom other than 1. A 20-wide icon gives
					// fOffset 3, so LowerRight moves by (-6-3-3, -6-4-3) = (-12,-13) in all, or
					// (-6,-7) when zoomed.
					double fOffset = slb.IconBounds.Width;
					fOffset *= 0.15;
					if (this.ZoomFactor != 1.0)
						fOffset *= -1;
					rect.Offset(-6, -6);
					switch (position)
					{
						case SiteLabelSettings.SiteLabelPosition.LowerRight:
							rect.Offset(-3.0 - fOffset, -4 - fOffset); 
							break;
						case SiteLabelSettings.SiteLabelPosition.Right:
							rect.Offset(2, -1); 
							break;
						case SiteLabelSettings.SiteLabelPosition.UpperRight:
							rect.Offset(-3.0 - fOffset, 3 + fOffset); 
							break;
						case SiteLabelSettings.SiteLabelPosition.UpperMiddle:
							rect.Offset(0, 3); 
							break;
						case SiteLabelSettings.SiteLabelPosition.UpperLeft:
							rect.Offset(2 + fOffset, 3 + fOffset); 
							break;
						case SiteLabelSettings.SiteLabelPosition.Left:
							rect.Offset(-3, -1); 
							break;
						case SiteLabelSettings.SiteLabelPosition.LowerLeft:
							rect.Offset(2.0 + fOffset, -4 - fOffset); 
							break;
						case SiteLabelSettings.SiteLabelPosition.LowerMiddle:
							rect.Offset(0, -2 - fOffset); 
							break;
						case SiteLabelSettings.SiteLabelPosition.Middle:
							rect.Offset(0, -1); 
							break;
					}
					slb.TextBounds = new Rect(
					  rect.Left - slb.LogicalX, rect.Top - slb.LogicalY,
					  rect.Width, rect.Height);
				}
			}
			catch
			{
			}
		}
	}
}
