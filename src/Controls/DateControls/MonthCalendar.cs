using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// One month of days in a six-week grid, with buttons to the previous and next month. Picking
    /// a day sets SelectedDate and raises DateSelectionChanged. Template parts: PART_MonthContainer
    /// (the MonthCalendarContainer of the days), PART_DayHeaders (an ItemsControl of the weekdays),
    /// PART_PreviousButton and PART_NextButton.
    /// </summary>
    [TemplatePart(Name = "PART_MonthContainer", Type = typeof(MonthCalendarContainer))]
    [TemplatePart(Name = "PART_DayHeaders", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_PreviousButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_NextButton", Type = typeof(ButtonBase))]
    public class MonthCalendar : Control
    {
        private MonthCalendarContainer m_container;
        private ItemsControl m_dayHeaders;
        /// <summary>
        /// True while FillMonth clears and refills the items, so the selection changes this causes
        /// in the container are not taken for a user's pick.
        /// </summary>
        private bool m_bFilling;

        static MonthCalendar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendar),
                new FrameworkPropertyMetadata(typeof(MonthCalendar)));
        }

        #region SelectedDate

        /// <summary>
        /// Binds two way by default, so a plain binding to SelectedDate also receives the days the
        /// user picks.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(MonthCalendar),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnSelectedDateChanged)));

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar cal = (MonthCalendar)d;
            DateTime? dtOld = (DateTime?)e.OldValue;
            DateTime? dtNew = (DateTime?)e.NewValue;
            if (dtNew.HasValue)
            {
                cal.VisibleMonth = new DateTime(dtNew.Value.Year, dtNew.Value.Month, 1);
            }
            // Still needed when the month did not change: setting VisibleMonth to an equal value
            // raises no change callback, so the selection would not move. When the month did
            // change, the grid is filled twice.
            cal.FillMonth();

            // Each list holds at most one date; clearing the selection sends an empty added list.
            List<DateTime> removed = new List<DateTime>();
            List<DateTime> added = new List<DateTime>();
            if (dtOld.HasValue)
            {
                removed.Add(dtOld.Value);
            }
            if (dtNew.HasValue)
            {
                added.Add(dtNew.Value);
            }
            cal.RaiseEvent(new DateSelectionChangedEventArgs(removed, added));
        }

        #endregion

        #region VisibleMonth

        public static readonly DependencyProperty VisibleMonthProperty =
            DependencyProperty.Register("VisibleMonth", typeof(DateTime), typeof(MonthCalendar),
            new FrameworkPropertyMetadata(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1),
                new PropertyChangedCallback(OnVisibleMonthChanged)));

        /// <summary>
        /// The first day of the month shown.
        /// </summary>
        public DateTime VisibleMonth
        {
            get { return (DateTime)GetValue(VisibleMonthProperty); }
            set { SetValue(VisibleMonthProperty, value); }
        }

        private static void OnVisibleMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MonthCalendar)d).FillMonth();
        }

        #endregion

        #region DateSelectionChanged

        public static readonly RoutedEvent DateSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("DateSelectionChanged", RoutingStrategy.Bubble,
            typeof(DateSelectionChangedEventHandler), typeof(MonthCalendar));

        public event DateSelectionChangedEventHandler DateSelectionChanged
        {
            add { AddHandler(DateSelectionChangedEvent, value); }
            remove { RemoveHandler(DateSelectionChangedEvent, value); }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (m_container != null)
            {
                m_container.SelectionChanged -= OnContainerSelectionChanged;
            }
            m_container = GetTemplateChild("PART_MonthContainer") as MonthCalendarContainer;
            if (m_container != null)
            {
                m_container.SelectionChanged += OnContainerSelectionChanged;
            }

            m_dayHeaders = GetTemplateChild("PART_DayHeaders") as ItemsControl;
            if (m_dayHeaders != null)
            {
                DayOfWeek firstDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                List<DayOfWeek> days = new List<DayOfWeek>();
                for (int i = 0; i < 7; i++)
                {
                    // Rotates the week to start on the culture's first day; with Monday (1) the
                    // indices run 1 to 6 and then 0, Monday to Sunday.
                    days.Add((DayOfWeek)(((int)firstDay + i) % 7));
                }
                m_dayHeaders.ItemsSource = days;
            }

            ButtonBase btnPrevious = GetTemplateChild("PART_PreviousButton") as ButtonBase;
            if (btnPrevious != null)
            {
                // AddMonths keeps day 1, so VisibleMonth stays the first of a month.
                btnPrevious.Click += delegate { VisibleMonth = VisibleMonth.AddMonths(-1); };
            }
            ButtonBase btnNext = GetTemplateChild("PART_NextButton") as ButtonBase;
            if (btnNext != null)
            {
                btnNext.Click += delegate { VisibleMonth = VisibleMonth.AddMonths(1); };
            }

            // Values set before the template existed were not drawn, since FillMonth returns
            // without a container.
            FillMonth();
        }

        /// <summary>
        /// Fills the container with the 42 days of the grid; days of other months are dimmed.
        /// </summary>
        private void FillMonth()
        {
            if (m_container == null)
            {
                return;
            }
            m_bFilling = true;
            m_container.Items.Clear();
            DateTime dtDay = CalendarDataGenerator.GetFirstGridDate(VisibleMonth.Year, VisibleMonth.Month,
                CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // 42 days are six rows of seven, enough for any month, counted on from the first grid
            // date.
            for (int i = 0; i < 42; i++, dtDay = dtDay.AddDays(1))
            {
                MonthCalendarItem item = new MonthCalendarItem();
                item.Content = dtDay.Day.ToString(CultureInfo.CurrentCulture);
                item.Tag = dtDay;
                if (dtDay.Month != VisibleMonth.Month)
                {
                    // Days of the next and previous month are only dimmed; they can still be
                    // picked.
                    item.Opacity = 0.4;
                }
                m_container.Items.Add(item);
                // Date drops any time of day held in SelectedDate so the day still matches.
                if (SelectedDate.HasValue && SelectedDate.Value.Date == dtDay)
                {
                    m_container.SelectedItem = item;
                }
            }
            m_bFilling = false;
        }

        private void OnContainerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles; marking it handled keeps the day grid's changes from
            // SelectionChanged handlers further up, such as an enclosing TabControl.
            // DateSelectionChanged reports them instead.
            e.Handled = true;
            MonthCalendarItem item = m_container.SelectedItem as MonthCalendarItem;
            if (!m_bFilling && item != null)
            {
                // Setting SelectedDate refills the grid through OnSelectedDateChanged; m_bFilling
                // keeps that refill from coming back here.
                SelectedDate = (DateTime)item.Tag;
            }
        }
    }
}
