#pragma warning disable 1591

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
}
#pragma warning restore 1591
