/*
 * An auto-complete text view that, when inflated from layout XML, takes its typeface from the
 * customFont attribute through CustomViewConstants.getFontType, falling back to Roboto Medium.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace ZenveZa.Droid.Views.CustomView
{
    public class CustomAutoCompleteTextView : global::Android.Widget.AutoCompleteTextView
    {
        Context context;

        public CustomAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            init(attrs);
        }

        void init(IAttributeSet attrs)
        {
            this.Typeface = CustomViewConstants.getFontType(context, attrs);
        }
    }
}
