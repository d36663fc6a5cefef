/*
 * A text view that applies the customFont typeface from its layout attributes; the Register
 * attribute fixes the Java class name that the Android runtime and layout XML use for it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Renderscripts;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZenveZa.Droid.Views.CustomView
{
    [Register("Velnelin.Droid.Views.CustomView.CustomTextView")]
    public class CustomTextView : TextView
    {
        Context context;

        public CustomTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            init(attrs);
        }

        /// <summary>
        /// Created in code from an activity, the view skips init and keeps the default typeface.
        /// </summary>
        public CustomTextView(Activity mContext) : base(mContext)
        {
            context = mContext;
        }

        void init(IAttributeSet attrs)
        {
            Typeface = CustomViewConstants.getFontType(context, attrs);
        }
    }
}
