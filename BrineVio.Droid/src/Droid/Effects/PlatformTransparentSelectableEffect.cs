/*
 * Gives the element's native view one of two backgrounds, chosen by SelectableEffect's IsClickable
 * attached value: the theme's bounded ripple, which also makes the view clickable, or a
 * transparent colour. The choice is made on attach and again each time IsClickable changes. Any
 * exception while resolving or setting the background is logged, not thrown. The constructor
 * resolves the logger from the MvvmCross IoC container, so an ILoggerFactory must be registered
 * before the effect is created.
 */
[assembly: Xamarin.Forms.ExportEffect(typeof(BrineVio.Droid.Effects.PlatformTransparentSelectableEffect), "TransparentSelectableEffect")]

namespace BrineVio.Droid.Effects
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using Android.Graphics;
    using Android.Util;
    using Android.Views;
    using AndroidX.Core.Content;
    using Microsoft.Extensions.Logging;
    using MvvmCross;
    using BrineVio.Core.Views.Effects;
    using Xamarin.Forms.Platform.Android;

    [Preserve(AllMembers = true)]
    public class PlatformTransparentSelectableEffect : PlatformEffect
    {
        private readonly ILogger<PlatformTransparentSelectableEffect> _logger;

        public PlatformTransparentSelectableEffect()
        {
            _logger = Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<PlatformTransparentSelectableEffect>();
        }
        
        protected override void OnAttached()
        {
            UpdateBackground();
        }

        protected override void OnDetached()
        {
        }

        /// <summary>
        /// Only an IsClickable change refreshes the background. The base handler still runs for
        /// every property.
        /// </summary>
        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            if (args.PropertyName == SelectableEffect.IsClickableProperty.PropertyName)
            {
                UpdateBackground();
            }
            base.OnElementPropertyChanged(args);
        }

        private void UpdateBackground()
        {
            var effect = (TransparentSelectableEffect)Element.Effects.FirstOrDefault(e => e is TransparentSelectableEffect);
            // Control is used when present. Container is the fallback when the element has no
            // native control.
            var view = Control ?? Container;

            if (effect == null || view == null)
            {
                return;
            }

            try
            {
                if (SelectableEffect.GetIsClickable(Element))
                {
                    // Attribute {?android:attr/selectableItemBackground} means ripple effect bounded to the view
                    var outValue = new TypedValue();
                    view.Context.Theme.ResolveAttribute(global::Android.Resource.Attribute.SelectableItemBackground, outValue, true);
                    // Clickable is set so the view takes touches and the ripple can show.
                    view.Clickable = true;
                    // SetBackgroundResource replaces padding
                    view.SetBackgroundResource(outValue.ResourceId);
                }
                else
                {
                    // When the element is not clickable, the background becomes transparent, but
                    // Clickable keeps whatever value it had before.
                    view.SetBackgroundColor(new Color(ContextCompat.GetColor(view.Context, global::Android.Resource.Color.Transparent)));
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Cannot set SelectableItemBackground");
            }
        }
    }
}
