/*
 * Resolves the customFont layout attribute to one of four Roboto typefaces, which are read from
 * the app's assets once and kept in static fields for the process. Each custom view calls
 * getFontType from its layout constructor, so the first inflated one pays for loading all four
 * fonts. Missing or unknown names fall back to Roboto Medium.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using ZenveZa.Droid;

namespace ZenveZa.Droid.Views.CustomView
{
	public class CustomViewConstants
	{
		public class FONTS {
			public static string FONT_LIGHT = "Roboto-Light";
			public static string FONT_REGULAR = "Roboto-Regular";
			public static string FONT_MEDIUM = "Roboto-Medium";
			public static string FONT_CONDENSED = "Roboto-Condensed";
		}

		public static Typeface fontMedium, fontRegular, fontLight, fontCondensed;

		/// <summary>
		/// Only fontMedium is tested, so the four fields are loaded as a set; each path is built as
		/// fonts/&lt;name&gt;.ttf, e.g. fonts/Roboto-Light.ttf.
		/// </summary>
		public static void loadFonts(Context mContext) {
			if (fontMedium == null) {
				fontMedium = Typeface.CreateFromAsset(mContext.Assets, "fonts/" + FONTS.FONT_MEDIUM + ".ttf");
				fontRegular = Typeface.CreateFromAsset(mContext.Assets, "fonts/" + FONTS.FONT_REGULAR + ".ttf");
				fontLight = Typeface.CreateFromAsset(mContext.Assets, "fonts/" + FONTS.FONT_LIGHT + ".ttf");
				fontCondensed = Typeface.CreateFromAsset(mContext.Assets, "fonts/" + FONTS.FONT_CONDENSED + ".ttf");
			}
		}

		public static Typeface getFontType(Context context, IAttributeSet attrs) {

            // The customFont attribute of the CustomText styleable holds the font name. It is null
            // when the layout sets none.
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomText);
            var customFont = typedArray.GetString(Resource.Styleable.CustomText_customFont);
            // The typed array is recycled right after reading, as Android requires, before any
            // early return.
            typedArray.Recycle();

            if (fontMedium == null)
				loadFonts(context);

			if (customFont != null)
            {
                // Names match exactly and case-sensitively: roboto-light matches none and ends at
                // the Medium fallback.
                if (customFont.Equals(CustomViewConstants.FONTS.FONT_LIGHT))
                    return fontLight;
                else if (customFont.Equals(CustomViewConstants.FONTS.FONT_REGULAR))
                    return fontRegular;
                else if (customFont.Equals(CustomViewConstants.FONTS.FONT_MEDIUM))
                    return fontMedium;
                else if (customFont.Equals(CustomViewConstants.FONTS.FONT_CONDENSED))
                    return fontCondensed;
            }
			else
				return fontMedium;
			return fontMedium;
		}
	}
}
