#pragma warning disable 1591

namespace MonoAndroidApplication1
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Novell.MonoDroid.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public static void UpdateIdValues()
		{
		}
		
		static Resource()
		{
		}
		
		public partial class Array
		{
			
			// aapt resource value: 0x7f060000
			public const int gender_names = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int gender_values = 2131099649;
			
			static Array()
			{
			}
			
			private Array()
			{
			}
		}
		
		public partial class Attribute
		{
			
			static Attribute()
			{
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Dimension
		{
			
			// aapt resource value: 0x7f050000
			public const int spacer = 2131034112;
			
			static Dimension()
			{
			}
			
			private Dimension()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int FailPoT = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Icon = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int IconSM = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int SplashPoT = 2130837507;
			
			static Drawable()
			{
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f080009
			public const int TableRow01 = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int TextView01 = 2131230730;
			
			// aapt resource value: 0x7f080010
			public const int closeinfo = 2131230736;
			
			// aapt resource value: 0x7f08000c
			public const int configurewallpaper = 2131230732;
			
			// aapt resource value: 0x7f080011
			public const int glview = 2131230737;
			
			// aapt resource value: 0x7f080002
			public const int imageView1 = 2131230722;
			
			// aapt resource value: 0x7f08000e
			public const int more = 2131230734;
			
			// aapt resource value: 0x7f080000
			public const int scrollView1 = 2131230720;
			
			// aapt resource value: 0x7f080007
			public const int tableRow1 = 2131230727;
			
			// aapt resource value: 0x7f08000b
			public const int tableRow2 = 2131230731;
			
			// aapt resource value: 0x7f08000d
			public const int tableRow20 = 2131230733;
			
			// aapt resource value: 0x7f080001
			public const int tableRow3 = 2131230721;
			
			// aapt resource value: 0x7f080003
			public const int tableRow4 = 2131230723;
			
			// aapt resource value: 0x7f080005
			public const int tableRow5 = 2131230725;
			
			// aapt resource value: 0x7f08000f
			public const int tableRow6 = 2131230735;
			
			// aapt resource value: 0x7f080004
			public const int textView1 = 2131230724;
			
			// aapt resource value: 0x7f080008
			public const int textView2 = 2131230728;
			
			// aapt resource value: 0x7f080006
			public const int textView3 = 2131230726;
			
			static Id()
			{
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int InfoAppLayout = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Main = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int title = 2130903042;
			
			static Layout()
			{
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f070001
			public const int ApplicationName = 2131165185;
			
			// aapt resource value: 0x7f070000
			public const int Hello = 2131165184;
			
			// aapt resource value: 0x7f07000a
			public const int StandAloneAppName = 2131165194;
			
			// aapt resource value: 0x7f070007
			public const int cube2_settings = 2131165191;
			
			// aapt resource value: 0x7f070009
			public const int cube2_settings_summary = 2131165193;
			
			// aapt resource value: 0x7f070008
			public const int cube2_settings_title = 2131165192;
			
			// aapt resource value: 0x7f070006
			public const int description = 2131165190;
			
			// aapt resource value: 0x7f07000c
			public const int local_service_disconnected = 2131165196;
			
			// aapt resource value: 0x7f07000b
			public const int local_service_started = 2131165195;
			
			// aapt resource value: 0x7f070003
			public const int wallpaper_cube1 = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int wallpaper_cube2 = 2131165188;
			
			// aapt resource value: 0x7f070005
			public const int wallpaper_cube3 = 2131165189;
			
			// aapt resource value: 0x7f070002
			public const int wallpapers = 2131165186;
			
			static String()
			{
			}
			
			private String()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f040000
			public const int cube1 = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int cube2 = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int cube2_settings = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int glwallpaperservice = 2130968579;
			
			static Xml()
			{
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
