/*
 * Shows a bindable title view that turns a set of bindable properties into one styled
 * FormattedString for a measurement data page. FormattedTitle builds a new string on every read
 * and takes the first case that applies. A non-null SuggestedTitle is shown alone. With none of
 * the title values set, a localized default title is shown. Otherwise it shows the joined position
 * text, then EinH, then a Soll, IST and difference section. Labels and separators use a smaller
 * font, values a bigger one, and both sizes depend on the platform.
 */
using Seldenor.FormsKit;
using BrineVio.Core.Helpers;
using BrineVio.Core.Localization;
using BrineVio.Core.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Projects.MeasurementData
{
    public class MeasurementDataTitleView : View
    {
        /// <summary>
        /// When non-null, this value replaces the whole composed title, whatever the other
        /// properties hold.
        /// </summary>
        public static readonly BindableProperty SuggestedTitleProperty = BindableProperty.Create(
            nameof(SuggestedTitle),
            typeof(string),
            typeof(MeasurementDataTitleView));

        public static readonly BindableProperty HPosProperty = BindableProperty.Create(
            nameof(HPos),
            typeof(string),
            typeof(MeasurementDataTitleView));

        public static readonly BindableProperty UPosProperty = BindableProperty.Create(
            nameof(UPos),
            typeof(string),
            typeof(MeasurementDataTitleView));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(MeasurementDataTitleView));

        public static readonly BindableProperty EinHProperty = BindableProperty.Create(
            nameof(EinH),
            typeof(string),
            typeof(MeasurementDataTitleView));

        public static readonly BindableProperty SollProperty = BindableProperty.Create(
            nameof(Soll),
            typeof(decimal?),
            typeof(MeasurementDataTitleView));

        /// <summary>
        /// Defaults to zero, so with only Soll bound the IST part shows zero and the difference
        /// equals Soll.
        /// </summary>
        public static readonly BindableProperty CurrentSumProperty = BindableProperty.Create(
            nameof(CurrentSum),
            typeof(decimal),
            typeof(MeasurementDataTitleView),
            defaultValue: 0m);

        public static readonly BindableProperty GliederungsProperty = BindableProperty.Create(
            nameof(Gliederungs),
            typeof(IEnumerable<string>),
            typeof(MeasurementDataTitleView));

        /// <summary>
        /// Works only once BindingContext is a ViewModelBase: another type makes the cast throw,
        /// and a null context makes reading Resources throw.
        /// </summary>
        public LocalizedResources LocalizedResources => ((ViewModelBase)BindingContext).Resources;

        public string SuggestedTitle
        {
            get => (string)GetValue(SuggestedTitleProperty);
            set => SetValue(SuggestedTitleProperty, value);
        }

        public string HPos
        {
            get => (string)GetValue(HPosProperty);
            set => SetValue(HPosProperty, value);
        }

        public string UPos
        {
            get => (string)GetValue(UPosProperty);
            set => SetValue(UPosProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string EinH
        {
            get => (string)GetValue(EinHProperty);
            set => SetValue(EinHProperty, value);
        }

        public decimal? Soll
        {
            get => (decimal?)GetValue(SollProperty);
            set => SetValue(SollProperty, value);
        }

        public decimal CurrentSum
        {
            get => (decimal)GetValue(CurrentSumProperty);
            set => SetValue(CurrentSumProperty, value);
        }

        public IEnumerable<string> Gliederungs
        {
            get => (IEnumerable<string>)GetValue(GliederungsProperty);
            set => SetValue(GliederungsProperty, value);
        }

        /// <summary>
        /// Only null is checked, so an empty string still counts as a suggested title and gives an
        /// empty-text span.
        /// </summary>
        public bool HasSuggestedTitle => SuggestedTitle != null;

        /// <summary>
        /// CurrentSum and Gliederungs are not part of this check, so a CurrentSum on its own still
        /// leads to the localized default title.
        /// </summary>
        public bool HasTitleValues =>
            HPos != null ||
            UPos != null ||
            Text != null ||
            EinH != null ||
            Soll.HasValue;

        /// <summary>
        /// EXCAVATION 3.3.W. S5 Regenrohr Ø NW 125
        /// Soll: 42 m | IST 30m | Differenz 12m
        /// </summary>
        public FormattedString FormattedTitle
        {
            get
            {
                // The application resources must define this key, and it is looked up again on
                // every read of FormattedTitle.
                var color = (Color)Application.Current.Resources["colorBackgroundFont"];

                /// Temorary fix because since new new Xamarin UI.
                var smallSize = XamarinExtensions.IsiOS(this) ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) - 2 : Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                // On iOS the sizes come from Small, for example Small 14 gives 12 and 15; other
                // platforms use Micro for small text and Small for big text.
                var bigSize = XamarinExtensions.IsiOS(this) ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) + 1 : Device.GetNamedSize(NamedSize.Small, typeof(Label));

                // Both helpers capture the same color and sizes, so every span in one title shares
                // them.
                Span getSmallSpan(string text) => new Span
                {
                    ForegroundColor = color,
                    Text = text,
                    FontSize = smallSize
                };
                Span getBigSpan(string text) => new Span
                {
                    ForegroundColor = color,
                    Text = text,
                    FontSize = bigSize
                };

                var formtattedString = new FormattedString();

                if (HasSuggestedTitle)
                {
                    formtattedString.Spans.Add(getBigSpan(SuggestedTitle));
                    return formtattedString;
                }

                if (!HasTitleValues)
                {
                    formtattedString.Spans.Add(getBigSpan(LocalizedResources["MeasurementDataPageTitle"]));
                    return formtattedString;
                }

                // string.Join turns null parts into empty strings, so HPos "3.3" and Text "Pipe"
                // with UPos null give "3.3  Pipe", and all three null give two spaces, which the
                // whitespace check drops.
                var posValue = string.Join(" ", HPos, UPos, Text);
                if (!string.IsNullOrWhiteSpace(posValue))
                {
                    formtattedString.Spans.Add(getBigSpan(posValue));
                }

                if (EinH != null)
                {
                    // The tabs use the small size so the gap before EinH stays narrow.
                    formtattedString.Spans.Add(getSmallSpan("\t\t"));
                    formtattedString.Spans.Add(getBigSpan(EinH));
                }

                if (Soll.HasValue)
                {
                    formtattedString.Spans.Add(getSmallSpan(" | "));
                    var soll = Soll.Value;
                    var ist = CurrentSum;
                    // The difference is Soll minus CurrentSum and can go below zero, for example
                    // Soll 40 and CurrentSum 55 give -15.
                    var diff = Soll.Value - CurrentSum;
                    // Each pair is a small localized label followed by the value in big text.
                    formtattedString.Spans.Add(getSmallSpan($"{LocalizedResources["MeasurementDataPageLabelSoll"]}: "));
                    formtattedString.Spans.Add(getBigSpan(soll.ToHumanizedString()));
                    formtattedString.Spans.Add(getSmallSpan(" | "));
                    formtattedString.Spans.Add(getSmallSpan($"{LocalizedResources["MeasurementDataPageLabelIst"]}: "));
                    formtattedString.Spans.Add(getBigSpan(ist.ToHumanizedString()));
                    formtattedString.Spans.Add(getSmallSpan(" | "));
                    formtattedString.Spans.Add(getSmallSpan($"{LocalizedResources["MeasurementDataPageLabelDiff"]}: "));
                    formtattedString.Spans.Add(getBigSpan(diff.ToHumanizedString()));
                }

                // If the only value set is whitespace, such as an empty HPos with the rest unset,
                // no branch adds a span and the result is empty.
                return formtattedString;
            }
        }
    }
}
