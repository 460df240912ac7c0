/*
 * Android renderer that draws the measurement-data page title as one line of styled spans in a
 * centred TextView that is shortened in the middle when too long. The title is rebuilt from the
 * element whenever one of its title properties changes. The text is fitted to the control's width,
 * which is zero until the first layout. A one-shot global layout listener therefore rebuilds the
 * title once after that layout and then removes itself. Spans use a colour from the application
 * resources and two named Label font sizes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using MvvmCross;
using BrineVio.Core.Helpers;
using BrineVio.Core.Views.Pages.Projects.MeasurementData;
using BrineVio.Droid.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Color = Android.Graphics.Color;
using Label = Xamarin.Forms.Label;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BrineVio.Core.Views.Pages.Projects.MeasurementData.MeasurementDataTitleView), typeof(BrineVio.Droid.Renderers.MeasurementDataTitleViewRenderer))]

namespace BrineVio.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class MeasurementDataTitleViewRenderer : ViewRenderer<MeasurementDataTitleView, TextView>
    {
        /// <summary>
        /// Held only from control creation until the first global layout or until Dispose, and null
        /// after that.
        /// </summary>
        private XamarinGlobalLayoutListener _layoutListener;

        public MeasurementDataTitleViewRenderer(Android.Content.Context context)
            : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free memory to prevent leaking the XamarinGlobalLayoutListener
                if (_layoutListener != null)
                {
                    _layoutListener.GlobalLayout -= OnGlobalLayout;
                    Control.ViewTreeObserver.RemoveOnGlobalLayoutListener(_layoutListener);
                    _layoutListener = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MeasurementDataTitleView> e)
        {
            if (e.NewElement != null)
            {
                // The native TextView and the listener are created once; later element changes
                // reuse them.
                if (Control == null)
                {
                    var textView = new TextView(Context);
                    textView.Gravity = GravityFlags.Center;
                    textView.SetMaxLines(1);
                    textView.Ellipsize = Android.Text.TextUtils.TruncateAt.Middle;

                    var viewTreeObserver = textView.ViewTreeObserver;
                    if (viewTreeObserver.IsAlive)
                    {
                        _layoutListener = new XamarinGlobalLayoutListener();
                        _layoutListener.GlobalLayout += OnGlobalLayout;
                        viewTreeObserver.AddOnGlobalLayoutListener(_layoutListener);
                    }

                    SetNativeControl(textView);
                }
            }

            // Called before the base handler. While the control still has zero width,
            // GenerateTitle returns null, so the text stays empty until OnGlobalLayout runs.
            UpdateTitle();
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each of these properties feeds into GenerateTitle, so any of their changes rebuilds
            // the whole title; the base handler still runs afterwards.
            if (e.PropertyName == MeasurementDataTitleView.SuggestedTitleProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.HPosProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.UPosProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.TextProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.EinHProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.SollProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.CurrentSumProperty.PropertyName ||
                e.PropertyName == MeasurementDataTitleView.GliederungsProperty.PropertyName)
            {
                UpdateTitle();
            }

            base.OnElementPropertyChanged(sender, e);
        }

        private void UpdateTitle()
        {
            Control.SetText(GenerateTitle(Element, Control.Width, Control.Paint), TextView.BufferType.Spannable);
        }

        /// <summary>
        /// Builds the title in this order. A suggested title, if present, is used alone. Otherwise
        /// a localized default is used when there are no title values. Otherwise it shows the
        /// position and text, as many outline entries as fit, a fixed spacer, then EinH and the
        /// Soll/Ist/Diff figures. Big text uses the Small named size, and labels and separators use
        /// the Micro size, both in dip.
        /// </summary>
        private static ISpannable GenerateTitle(MeasurementDataTitleView element, int maxWidth, Paint paint)
        {
            if (maxWidth == 0 || element == null)
            {
                return null;
            }

            // Expects the application resources to hold a Xamarin.Forms Color under this key; that
            // colour is used for every span.
            Color color = ((Xamarin.Forms.Color)Application.Current.Resources["colorBackgroundFont"]).ToAndroid();

            var smallSize = (int)Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            var bigSize = (int)Device.GetNamedSize(NamedSize.Small, typeof(Label));

            ISpannable getSpannable(string text, int size)
            {
                var span = new SpannableString(text);
                span.SetSpan(new AbsoluteSizeSpan(size, true), 0, span.Length(), SpanTypes.ExclusiveExclusive);
                span.SetSpan(new ForegroundColorSpan(color), 0, span.Length(), SpanTypes.ExclusiveExclusive);
                return span;
            }

            ISpannable getSmallSpannable(string text)
            {
                return getSpannable(text, smallSize);
            }

            ISpannable getBigSpannable(string text)
            {
                return getSpannable(text, bigSize);
            }

            float GetWidth(Java.Lang.ICharSequence cb)
            {
                return paint.MeasureText(cb, 0, cb.Length());
            }

            if (element.HasSuggestedTitle)
            {
                return getBigSpannable(element.SuggestedTitle);
            }
            if (!element.HasTitleValues)
            {
                return getBigSpannable(element.LocalizedResources["MeasurementDataPageTitle"]);
            }

            var sb = new SpannableStringBuilder();
            var sb1 = new SpannableStringBuilder();
            var sb2 = new SpannableStringBuilder();

            // The first segment joins HPos, UPos and Text with single spaces and is always present
            // when title values exist.
            var pos = string.Join(" ", element.HPos, element.UPos, element.Text);

            sb.Append(getBigSpannable(pos));

            sb2.Append(getSmallSpannable("        "));

            if (element.EinH != null)
            {
                sb1.Append(getBigSpannable(element.EinH));
            }

            // Diff is Soll minus the current sum; for example, Soll 10 and Ist 7.5 give a Diff of
            // 2.5 before formatting.
            if (element.Soll.HasValue)
            {
                sb1.Append(getSmallSpannable(" | "));

                var currentSum = element.CurrentSum;

                sb1.Append(getSmallSpannable($@"{element.LocalizedResources["MeasurementDataPageLabelSoll"]}: "));
                sb1.Append(getBigSpannable(element.Soll.Value.ToHumanizedString()));

                sb1.Append(getSmallSpannable(" | "));

                sb1.Append(getSmallSpannable($@"{element.LocalizedResources["MeasurementDataPageLabelIst"]}: "));
                sb1.Append(getBigSpannable(currentSum.ToHumanizedString()));

                sb1.Append(getSmallSpannable(" | "));

                sb1.Append(getSmallSpannable($@"{element.LocalizedResources["MeasurementDataPageLabelDiff"]}: "));
                sb1.Append(getBigSpannable((element.Soll.Value - currentSum).ToHumanizedString()));
            }

            if (element.Gliederungs != null && element.Gliederungs.Any())
            {
                // The starting width already counts the spacer and the figures, which are appended
                // after the outline entries, so entries are added only while the whole line still
                // fits. Example: take a maxWidth of 600 and a starting width of 400, with entries
                // that add 120 each. The first entry reaches 520 and is kept. The second reaches
                // 640 and stops the loop, so later entries are skipped even if they are shorter.
                var width = GetWidth(sb) + GetWidth(sb2) + GetWidth(sb1);

                foreach (var gliederung in element.Gliederungs)
                {
                    var sp1 = getSmallSpannable(" | ");
                    var sp2 = getBigSpannable(gliederung);
                    width += GetWidth(sp1) + GetWidth(sp2);

                    if (width > maxWidth)
                    {
                        break;
                    }

                    sb.Append(sp1);
                    sb.Append(sp2);
                }
            }

            // Final order: position and outline entries, then the spacer, then the EinH and
            // Soll/Ist/Diff block.
            sb.Append(sb2);
            sb.Append(sb1);

            return sb;
        }

        private void OnGlobalLayout(object sender, EventArgs e)
        {
            // Free memory now that the XamarinGlobalLayoutListener is useless
            Control.ViewTreeObserver.RemoveOnGlobalLayoutListener(_layoutListener);
            // Cleared before UpdateTitle so that Dispose does not try to remove the listener a
            // second time.
            _layoutListener = null;

            UpdateTitle();
        }
    }
}
