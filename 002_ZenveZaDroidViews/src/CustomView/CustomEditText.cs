/*
 * An edit text that, when inflated, takes the customFont typeface, keeps its input on one line and
 * sets its own padding.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ZenveZa.Droid.Views.CustomView
{
    public class CustomEditText : EditText
    {
        Context context;

        public CustomEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            init(attrs);
        }

        void init(IAttributeSet attrs)
        {
            this.Typeface = CustomViewConstants.getFontType(context, attrs);
            this.SetSingleLine(true);
            // Left padding is 10dp converted to pixels, e.g. 20px at density 2.0; the other three
            // sides are 5 raw pixels, not dp.
            var padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, base.Context.Resources.DisplayMetrics);
            this.SetPadding(padding, 5, 5, 5);
        }

    }
}
