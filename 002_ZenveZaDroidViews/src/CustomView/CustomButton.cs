/*
 * A button inflated from layout gets its typeface from the customFont attribute and shows its
 * label in the given case rather than all capitals.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZenveZa.Droid.Views.CustomView
{
    public class CustomButton : Button
    {
        Context context;

        public CustomButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            init(attrs);
        }

        /// <summary>
        /// Built in code, the button keeps the platform font and caps setting.
        /// </summary>
        public CustomButton(Context context) : base(context)
        {
            this.context = context;
        }

        void init(IAttributeSet attrs)
        {
            this.Typeface = CustomViewConstants.getFontType(context, attrs);
            this.SetAllCaps(false);
        }
    }
}
