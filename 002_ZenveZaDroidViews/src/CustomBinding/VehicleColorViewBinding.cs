/*
 * Binds a bool to the text color of a CustomTextView in one-way mode: true paints the text green,
 * false paints it black. Values that arrive while the view shows no text are dropped, so the color
 * set earlier stays.
 */
using System;
using Android.Graphics;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using ZenveZa.Droid.Views.CustomView;

namespace ZenveZa.Droid.Views.CustomBinding
{
    internal class VehicleColorViewBinding : MvxAndroidTargetBinding
    {
        private readonly CustomTextView _textView;
        private bool _currentValue;

        public VehicleColorViewBinding(CustomTextView textView) : base(textView)
        {
            _textView = textView;
        }
        protected override void SetValueImpl(object target, object value)
        {
            // The stored value and the color change only together, so _currentValue always matches
            // the last color applied.
            if (!string.IsNullOrEmpty(_textView.Text))
            {
                _currentValue = (bool)value;
                SetTextViewDrawableLeft();
            }
        }

        void SetTextViewDrawableLeft()
        {
            if (_currentValue)
                _textView.SetTextColor(Color.ParseColor("#008000"));
            else
                _textView.SetTextColor(Color.ParseColor("#000000"));
        }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
    }
}
