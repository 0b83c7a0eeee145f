/*
 * String constants for the content types of served files, one per file extension. The nested Data
 * class holds the resource name of the favicon icon.
 */
namespace Obrovio.CMS.Data
{
	public static class Resources
	{
		public const string Gif = "images/gif";
		public const string Png = "images/png";
		public const string Ico = "image/x-icon";
		public const string Css = "text/css";
		public const string Js = "application/javascript";
		public const string Ttf = "application/x-font-ttf";
		public const string Eot = "application/x-font-eot";
		public const string Svg = "application/x-font-svg";
		public const string Woff = "application/x-font-woff";

		public static class Data
		{
			public const string Icons_FavIcon_ico = "Obrovio.CMS.Data.Icons.favicon.ico";
		}
	}
}
