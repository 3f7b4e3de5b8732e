#pragma warning disable 1591

namespace Renrator.Droid {

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Drawable {
			public const int ic_notification = 2131165312;
			public const int renrator_splash = 2131165313;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			public const int image_share_filepaths = 2131886080;
			public const int provider_paths = 2131886081;
			public const int standalone_badge = 2131886082;
			public const int standalone_badge_gravity_bottom_end = 2131886083;
			public const int standalone_badge_gravity_bottom_start = 2131886084;
			public const int standalone_badge_gravity_top_start = 2131886085;
			public const int standalone_badge_offset = 2131886086;
			public const int xamarin_essentials_fileprovider_file_paths = 2131886087;
			
			static Xml() 
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
