using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// A date entry field: a text box for typing a date and a drop-down MonthCalendar to pick one.
    /// Template parts: PART_EditableTextBox, PART_DropDownButton (a ToggleButton), PART_Popup and
    /// PART_MonthCalendar.
    /// </summary>
    [TemplatePart(Name = "PART_EditableTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_DropDownButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_MonthCalendar", Type = typeof(MonthCalendar))]
    public class DatePicker : Control
    {
        private TextBox m_textBox;
        private MonthCalendar m_monthCalendar;
        private DateTimeValueConverter m_converter = new DateTimeValueConverter();

        static DatePicker()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DatePicker),
                new FrameworkPropertyMetadata(typeof(DatePicker)));
        }

        #region Value

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DatePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnValueChanged)));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DatePicker picker = (DatePicker)d;
            picker.ShowValue();
            RoutedPropertyChangedEventArgs<DateTime?> args = new RoutedPropertyChangedEventArgs<DateTime?>(
                (DateTime?)e.OldValue, (DateTime?)e.NewValue, ValueChangedEvent);
            picker.RaiseEvent(args);
        }

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<DateTime?>), typeof(DatePicker));

        public event RoutedPropertyChangedEventHandler<DateTime?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion

        #region IsDropDownOpen

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DatePicker),
            new FrameworkPropertyMetadata(BooleanBoxes.FalseBox, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnIsDropDownOpenChanged)));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, BooleanBoxes.Box(value)); }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DatePicker picker = (DatePicker)d;
            if ((bool)e.NewValue)
            {
                if (picker.m_monthCalendar != null)
                {
                    picker.m_monthCalendar.SelectedDate = picker.Value.HasValue ? picker.Value.Value.Date : (DateTime?)null;
                    picker.m_monthCalendar.VisibleMonth = picker.Value.HasValue ?
                        new DateTime(picker.Value.Value.Year, picker.Value.Value.Month, 1) :
                        new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                }
            }
            else
            {
                picker.RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, picker));
            }
        }

        public static readonly RoutedEvent DropDownClosedEvent =
            EventManager.RegisterRoutedEvent("DropDownClosed", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(DatePicker));

        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        #endregion

        #region InvalidEntry

        public static readonly RoutedEvent InvalidEntryEvent =
            EventManager.RegisterRoutedEvent("InvalidEntry", RoutingStrategy.Bubble,
            typeof(InvalidEntryEventHandler), typeof(DatePicker));

        /// <summary>
        /// Raised when the typed text is not a date; the field then shows the value again.
        /// </summary>
        public event InvalidEntryEventHandler InvalidEntry
        {
            add { AddHandler(InvalidEntryEvent, value); }
            remove { RemoveHandler(InvalidEntryEvent, value); }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (m_textBox != null)
            {
                m_textBox.LostKeyboardFocus -= OnTextBoxLostFocus;
                m_textBox.KeyDown -= OnTextBoxKeyDown;
            }
            m_textBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (m_textBox != null)
            {
                m_textBox.LostKeyboardFocus += OnTextBoxLostFocus;
                m_textBox.KeyDown += OnTextBoxKeyDown;
            }

            if (m_monthCalendar != null)
            {
                m_monthCalendar.DateSelectionChanged -= OnCalendarDateSelectionChanged;
            }
            m_monthCalendar = GetTemplateChild("PART_MonthCalendar") as MonthCalendar;
            if (m_monthCalendar != null)
            {
                m_monthCalendar.DateSelectionChanged += OnCalendarDateSelectionChanged;
            }

            ShowValue();
        }

        private void ShowValue()
        {
            if (m_textBox != null)
            {
                m_textBox.Text = (string)m_converter.Convert(Value, typeof(string), null, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// A day picked in the calendar becomes the value (its time of day is kept) and closes the
        /// drop-down.
        /// </summary>
        private void OnCalendarDateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
        {
            e.Handled = true;
            // The calendar is set to the value when it opens; only a different day is a pick.
            if (IsDropDownOpen && e.AddedDates.Count > 0 && (!Value.HasValue || Value.Value.Date != e.AddedDates[0].Date))
            {
                DateTime dtDay = e.AddedDates[0];
                Value = Value.HasValue ? dtDay.Date + Value.Value.TimeOfDay : dtDay.Date;
                IsDropDownOpen = false;
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        private void OnTextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!DatePickerHelper.IsDescendant(this, e.NewFocus as System.Windows.Media.Visual))
            {
                CommitText();
            }
        }

        /// <summary>
        /// Reads the typed text as a date of the current culture.
        /// </summary>
        private void CommitText()
        {
            string strText = m_textBox.Text.Trim();
            DateTime dt;
            if (strText.Length == 0)
            {
                Value = null;
            }
            else if (DateTime.TryParse(strText, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
            {
                DateTime dtNew = Value.HasValue ? dt.Date + Value.Value.TimeOfDay : dt.Date;
                if (Value != dtNew)
                {
                    Value = dtNew;
                }
                ShowValue();
            }
            else
            {
                RaiseEvent(new InvalidEntryEventArgs(InvalidEntryEvent, strText));
                ShowValue();
            }
        }
    }
}
