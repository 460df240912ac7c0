#pragma warning disable 1591

using System.Runtime.CompilerServices;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Seldenor.CameraView.Android
{
	// The library's resource ids, as aapt gives them to a library project: fields, not constants,
	// so the app can renumber them at start.
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public partial class Id
		{
			// aapt resource value: 0x7f0a01e0
			public static int camera_button_takePhoto = 2131362272;

			// aapt resource value: 0x7f0a01e1
			public static int camera_label_flashIcon = 2131362273;

			// aapt resource value: 0x7f0a01e2
			public static int camera_label_flashStatus = 2131362274;

			// aapt resource value: 0x7f0a01e3
			public static int camera_preview = 2131362275;

			// aapt resource value: 0x7f0a01e4
			public static int camera_view_flashToggle = 2131362276;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Layout
		{
			// aapt resource value: 0x7f0d01e0
			public static int GoogleCameraLayout = 2131558880;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class String
		{
			// aapt resource value: 0x7f1201e0
			public static int camera_flash_auto = 2131886560;

			// aapt resource value: 0x7f1201e1
			public static int camera_flash_off = 2131886561;

			// aapt resource value: 0x7f1201e2
			public static int camera_flash_on = 2131886562;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}
	}

	/// <summary>
	/// The library's compiled resources (res/values/strings.xml and res/layout/GoogleCameraLayout),
	/// given to the Android stand-in when the assembly is loaded: there is no aapt here.
	/// </summary>
	internal static class CompiledResources
	{
		[ModuleInitializer]
		internal static void Register()
		{
			Resources.AddString(Resource.String.camera_flash_auto, "Auto");
			Resources.AddString(Resource.String.camera_flash_off, "Off");
			Resources.AddString(Resource.String.camera_flash_on, "On");

			LayoutInflater.AddLayout(Resource.Layout.GoogleCameraLayout, InflateGoogleCameraLayout);
		}

		// <FrameLayout match_parent>
		//   <com.google.android.cameraview.CameraView id=camera_preview match_parent />
		//   <LinearLayout id=camera_view_flashToggle clickable wrap_content gravity=top|start padding=16dp>
		//     <TextView id=camera_label_flashIcon white /> <TextView id=camera_label_flashStatus white paddingStart=8dp />
		//   </LinearLayout>
		//   <Button id=camera_button_takePhoto 72dp x 72dp gravity=bottom|center_horizontal marginBottom=24dp white />
		// </FrameLayout>
		private static global::Android.Views.View InflateGoogleCameraLayout(Context context)
		{
			var density = context.Resources.DisplayMetrics.Density;
			int Dp(int dp) => (int)(dp * density + 0.5f);

			var root = new FrameLayout(context)
			{
				LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
			};

			var preview = new Com.Google.Android.Cameraview.CameraView(context) { Id = Resource.Id.camera_preview };
			root.AddView(preview, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

			var flashToggle = new LinearLayout(context)
			{
				Id = Resource.Id.camera_view_flashToggle,
				Orientation = global::Android.Widget.Orientation.Horizontal,
				Clickable = true
			};
			flashToggle.SetPadding(Dp(16), Dp(16), Dp(16), Dp(16));

			var flashIcon = new TextView(context) { Id = Resource.Id.camera_label_flashIcon };
			flashIcon.SetTextColor(Color.White);
			flashToggle.AddView(flashIcon, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

			var flashStatus = new TextView(context) { Id = Resource.Id.camera_label_flashStatus };
			flashStatus.SetTextColor(Color.White);
			flashStatus.SetPadding(Dp(8), 0, 0, 0);
			flashToggle.AddView(flashStatus, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

			root.AddView(flashToggle, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Top | GravityFlags.Start));

			var takePhoto = new global::Android.Widget.Button(context) { Id = Resource.Id.camera_button_takePhoto };
			takePhoto.SetTextColor(Color.White);
			takePhoto.SetBackgroundColor(Color.Transparent);
			var takePhotoParams = new FrameLayout.LayoutParams(Dp(72), Dp(72), GravityFlags.Bottom | GravityFlags.CenterHorizontal);
			takePhotoParams.BottomMargin = Dp(24);
			root.AddView(takePhoto, takePhotoParams);

			return root;
		}
	}
}
#pragma warning restore 1591
