/*
 * Date picker that can show no date. While NullableDate is null, the display Format is replaced
 * with the NullableTitle text and the real format is kept in _format until a date returns. Date
 * and NullableDate mirror each other: a change to Date is copied into NullableDate, and a non-null
 * NullableDate is pushed into Date.
 */
using System;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    public class NullableDatePicker : ExtendedDatePicker
    {
        /// <summary>
        /// DateTime.Now is read once, when the type is initialized, so every picker shares that
        /// moment as its default, not the time it was created.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), DateTime.Now,
                defaultBindingMode: BindingMode.TwoWay, propertyChanged: Handle_NullableDatePropertyChanged);

        /// <summary>
        /// Null means no format has been saved yet, so a later null date cannot overwrite the saved
        /// format with the title text.
        /// </summary>
        private string _format;

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);

            set
            {
                SetValue(NullableDateProperty, value);
                // The property-changed callback runs UpdateDate only when the value changes; this
                // direct call also covers setting an equal value.
                UpdateDate();
            }
        }

        private static void Handle_NullableDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (NullableDatePicker)bindable;
            picker.UpdateDate();
        }

        public static readonly BindableProperty NullableTitleProperty =
            BindableProperty.Create(nameof(NullableTitle), typeof(string), typeof(NullableDatePicker), "");

        public string NullableTitle
        {
            get => (string)GetValue(NullableTitleProperty);

            set
            {
                SetValue(NullableTitleProperty, value);
                UpdateDate();
            }
        }

        public static readonly BindableProperty AutoInputCurrentDateProperty =
            BindableProperty.Create(nameof(AutoInputCurrentDate), typeof(bool), typeof(NullableDatePicker), false);

        public bool AutoInputCurrentDate
        {
            get => (bool)GetValue(AutoInputCurrentDateProperty);

            set => SetValue(AutoInputCurrentDateProperty, value);
        }

        /// <summary>
        /// Example: with Format "dd/MM/yyyy" and a null date, _format becomes "dd/MM/yyyy" and
        /// Format becomes the title; once a date is set, "dd/MM/yyyy" is restored.
        /// </summary>
        private void UpdateDate()
        {
            if (NullableDate.HasValue)
            {
                if (_format != null)
                    Format = _format;
                Date = NullableDate.Value;
            }
            else
            {
                if (_format == null)
                    _format = Format;
                Format = NullableTitle;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateDate();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == DateProperty.PropertyName)
            {
                // UpdateDate then writes the same value back to Date, which Forms does not report
                // as a change, so the round trip stops.
                NullableDate = Date;
            }
            else if (propertyName == IsFocusedProperty.PropertyName && IsFocused)
            {
                // On focus with no date chosen, the picker adopts its current Date, so a real date
                // is shown while it is open.
                if (AutoInputCurrentDate)
                {
                    if (!NullableDate.HasValue)
                        NullableDate = Date;
                }
            }
        }
    }
}
