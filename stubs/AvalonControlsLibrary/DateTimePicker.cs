// Stand-in for AvalonControlsLibrary's DateTimePicker: a control holding a selected date, shown and
// picked through WPF's own DatePicker, raising SelectedDateTimeChanged when the date changes.
using System;
using System.Windows;
using System.Windows.Controls;

namespace AC.AvalonControlsLibrary.Controls
{
    public delegate void DateTimeSelectedChangedRoutedEventHandler(object sender, DateTimeSelectedChangedRoutedEventArgs e);

    public class DateTimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public DateTimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, DateTime oldDate, DateTime newDate)
            : base(routedEvent)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime OldDate { get; private set; }
        public DateTime NewDate { get; private set; }
    }

    public class DateTimePicker : ContentControl
    {
        public static readonly DependencyProperty DateTimeSelectedProperty = DependencyProperty.Register("DateTimeSelected",
            typeof(DateTime), typeof(DateTimePicker), new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDateTimeSelectedChanged));

        public static readonly RoutedEvent SelectedDateTimeChangedEvent = EventManager.RegisterRoutedEvent("SelectedDateTimeChanged",
            RoutingStrategy.Bubble, typeof(DateTimeSelectedChangedRoutedEventHandler), typeof(DateTimePicker));

        private readonly DatePicker picker = new DatePicker();

        public DateTimePicker()
        {
            picker.SelectedDate = DateTimeSelected;
            // A day picked in WPF's DatePicker comes back as that day at midnight, so any time of
            // day set earlier is lost on every pick here, unlike the library control, which lets
            // the user set the time as well as the day.
            picker.SelectedDateChanged += (s, e) =>
            {
                if (picker.SelectedDate.HasValue && picker.SelectedDate.Value != DateTimeSelected)
                    DateTimeSelected = picker.SelectedDate.Value;
            };
            Content = picker;
        }

        public DateTime DateTimeSelected
        {
            get { return (DateTime)GetValue(DateTimeSelectedProperty); }
            set { SetValue(DateTimeSelectedProperty, value); }
        }

        public event DateTimeSelectedChangedRoutedEventHandler SelectedDateTimeChanged
        {
            add { AddHandler(SelectedDateTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedDateTimeChangedEvent, value); }
        }

        private static void OnDateTimeSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePicker dtp = (DateTimePicker)d;
            if (dtp.picker.SelectedDate != (DateTime)e.NewValue)
                dtp.picker.SelectedDate = (DateTime)e.NewValue;
            dtp.RaiseEvent(new DateTimeSelectedChangedRoutedEventArgs(SelectedDateTimeChangedEvent, (DateTime)e.OldValue, (DateTime)e.NewValue));
        }
    }
}
