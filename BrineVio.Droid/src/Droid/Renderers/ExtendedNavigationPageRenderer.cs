/*
 * Replaces the Forms NavigationPage renderer so it can take over the toolbar's navigation button.
 * After each layout and configuration change, the base class's private toolbar is read by
 * reflection and this renderer is set as its click listener. OnClick lets an
 * ISoftBackButtonInterceptor page handle the press, toggles a parent FlyoutPage at the stack root,
 * or otherwise falls back to the base behaviour. Dispose detaches the listener.
 */
using System;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using MvvmCross;
using BrineVio.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(BrineVio.Droid.Renderers.ExtendedNavigationPageRenderer))]

namespace BrineVio.Droid.Renderers
{
	[Preserve(AllMembers = true)]
	public class ExtendedNavigationPageRenderer : NavigationPageRenderer, View.IOnClickListener
	{
		/// <summary>
		/// The field is looked up once for the type; if it is absent this is null, and the
		/// exception that follows in GetToolbarInstance is caught there.
		/// </summary>
		private static readonly FieldInfo ToolbarFieldInfo = typeof(NavigationPageRenderer).GetField("_toolbar", BindingFlags.NonPublic | BindingFlags.Instance);
		private bool _disposed = false;
		private Toolbar _toolbar;

		public ExtendedNavigationPageRenderer(Context context) : base(context)
		{
		}

		public void OnClick(View v)
		{
			if (Element.CurrentPage is ISoftBackButtonInterceptor interceptor)
			{
				interceptor.OnSoftBackButtonPressed();
				return;
			}

			// A stack depth of 1 means the root page is showing, so the button toggles the flyout
			// menu; for example, a press opens a closed flyout and closes an open one.
			if (Element is NavigationPage { StackDepth: 1 }
				&& Element.Parent is FlyoutPage flyoutPage)
			{
				flyoutPage.IsPresented = !flyoutPage.IsPresented;
			}
			else
			{
				base.OnClick(v);
			}
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);
			UpdateToolbarInstance();
		}

		protected override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			UpdateToolbarInstance();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !_disposed)
			{
				_disposed = true;
				RemoveToolbarInstance();
			}

			base.Dispose(disposing);
		}

		private void UpdateToolbarInstance()
		{
			// Clearing first detaches the listener from the previous toolbar before the current
			// one is read, so a toolbar the base has replaced does not keep calling back.
			RemoveToolbarInstance();
			GetToolbarInstance();
		}

		private void GetToolbarInstance()
		{
			try
			{
#pragma warning disable CA1806 // Do not ignore method results
				_toolbar = ToolbarFieldInfo.GetValue(this) as Toolbar;
#pragma warning restore CA1806 // Do not ignore method results

				_toolbar.SetNavigationOnClickListener(this);
			}
			catch (Exception)
			{
			}
		}

		private void RemoveToolbarInstance()
		{
			if (_toolbar is null)
				return;

			_toolbar.SetNavigationOnClickListener(null);
			_toolbar = null;
		}
	}
}
