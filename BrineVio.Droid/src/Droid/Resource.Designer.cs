#pragma warning disable 1591

namespace BrineVio.Droid {
	
	
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f080000
			public const int cloud = 2131230720;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0d0000
			public const int GridViewHorizontalRecyclerView = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int GridViewVerticalRecyclerView = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int Tabbar = 2131558402;
			
			// aapt resource value: 0x7f0d0003
			public const int Toolbar = 2131558403;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7f0e0000
			public const int icon = 2131623936;
			
			static Mipmap() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f150000
			public const int AppTheme = 2132082688;
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f110000
			public const int filepaths = 2131820544;
			
			// aapt resource value: 0x7f110001
			public const int image_share_filepaths = 2131820545;
			
			// aapt resource value: 0x7f110002
			public const int standalone_badge = 2131820546;
			
			// aapt resource value: 0x7f110003
			public const int standalone_badge_gravity_bottom_end = 2131820547;
			
			// aapt resource value: 0x7f110004
			public const int standalone_badge_gravity_bottom_start = 2131820548;
			
			// aapt resource value: 0x7f110005
			public const int standalone_badge_gravity_top_start = 2131820549;
			
			// aapt resource value: 0x7f110006
			public const int standalone_badge_offset = 2131820550;
			
			// aapt resource value: 0x7f110007
			public const int xamarin_essentials_fileprovider_file_paths = 2131820551;
			
			static Xml() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
