// Stand-in for Android (Mono.Android): Android.Widget — text, buttons, images, layouts, list views that
// fill themselves from their adapter on the UI thread, the date picker, popup menus and toasts. No drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates the Android widgets without drawing. Text views notify their watchers and events
    /// around each text change. List views rebuild one child per adapter item in a single posted
    /// pass after the adapter is set or reports a change. Popup menus are handed to the device as
    /// dialogs, and toasts are recorded by the device.
    /// </summary>
    public class TextView : View
    {
        string text = "";
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The defStyleAttr argument is ignored here, while Android applies that default style.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        /// <summary>Setting it raises BeforeTextChanged, TextChanged and AfterTextChanged, as Android does.</summary>
        public string Text
        {
            get => text;
            set
            {
                var old = text; var now = value ?? "";
                foreach (var w in watchers.ToList()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, now.Length);
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, now.Length));
                text = now;
                foreach (var w in watchers.ToList()) w.OnTextChanged(new Java.Lang.String(now), 0, old.Length, now.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, now.Length));
                foreach (var w in watchers.ToList()) w.AfterTextChanged(new SpannableStringBuilder(now));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(now)));
            }
        }
        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(Text); set => Text = value?.ToString(); }
        public void SetText(string value) => Text = value;
        public void SetText(int resId) => Text = Context.GetString(resId);
        public string Hint { get; set; }
        public string Error { get; set; }
        public Typeface Typeface { get; set; }
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public float TextSize { get; set; } = 14;
        public bool AllCaps { get; private set; }
        public bool SingleLine { get; private set; }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        /// <summary>
        /// The unit is ignored and the number is stored as given, unlike Android, which converts
        /// the size by the unit so that TextSize reads back in pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        public void SetSingleLine() => SingleLine = true;
        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
        public void SetError(string error, object icon = null) => Error = error;

        protected override void ApplyXml(IAttributeSet attrs)
        {
            base.ApplyXml(attrs);
            if (attrs?.GetAttributeValue(AndroidNs, "text") is string t) Text = Device.ResolveText(t);
            if (attrs?.GetAttributeValue(AndroidNs, "hint") is string h) Hint = Device.ResolveText(h);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Does nothing here, unlike Android, which moves the cursor and throws for an index
        /// outside the text.
        /// </summary>
        public void SetSelection(int index) { }
        /// <summary>
        /// Does nothing here, while Android selects the whole text.
        /// </summary>
        public void SelectAll() { }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>Stand-in: what the view shows (the last bitmap or resource set).</summary>
        public Bitmap ImageBitmap { get; private set; }
        public int ImageResource { get; private set; }
        public void SetImageBitmap(Bitmap bm) { ImageBitmap = bm; ImageResource = 0; }
        public void SetImageResource(int resId) { ImageResource = resId; ImageBitmap = null; }
        public override string ScreenState => ImageBitmap != null ? "[image " + ImageBitmap.Width + "x" + ImageBitmap.Height + "]" : null;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>
    /// This stub accepts any number of children, unlike Android, where a ScrollView throws when
    /// given a second direct child.
    /// </summary>
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool HasStableIds => false;
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in observers.ToList()) o.OnInvalidated(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    /// <summary>A list view: after its adapter is set or changes, it fills itself (one child per item,
    /// all of them visible) on the UI thread, as a layout pass would.</summary>
    public abstract class AdapterView : ViewGroup
    {
        sealed class Watcher : DataSetObserver
        {
            readonly AdapterView view; public Watcher(AdapterView view) { this.view = view; }
            public override void OnChanged() => view.ScheduleLayout();
            public override void OnInvalidated() => view.ScheduleLayout();
        }
        sealed class EventDispatcher : Java.Lang.Object, IOnItemClickListener
        {
            public AdapterView View;
            public void OnItemClick(AdapterView parent, View view, int position, long id) =>
                View.itemClick?.Invoke(parent, new ItemClickEventArgs(parent, view, position, id));
        }
        IAdapter adapter;
        readonly Watcher watcher;
        bool layoutPending;
        EventHandler<ItemClickEventArgs> itemClick;

        protected AdapterView(Context context) : base(context) { watcher = new Watcher(this); }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { watcher = new Watcher(this); }

        public IAdapter RawAdapter
        {
            get => adapter;
            set { adapter?.UnregisterDataSetObserver(watcher); adapter = value; adapter?.RegisterDataSetObserver(watcher); ScheduleLayout(); }
        }
        public int Count => adapter?.Count ?? 0;
        public virtual int FirstVisiblePosition => 0;
        public virtual int LastVisiblePosition => ChildCount - 1;
        public Java.Lang.Object GetItemAtPosition(int position) => adapter?.GetItem(position);
        public long GetItemIdAtPosition(int position) => adapter?.GetItemId(position) ?? -1;

        /// <summary>Adding the ItemClick event sets the item-click listener (and so replaces one set before), as in Xamarin.Android.</summary>
        public event EventHandler<ItemClickEventArgs> ItemClick
        {
            add { itemClick += value; OnItemClickListener = new EventDispatcher { View = this }; }
            remove { itemClick -= value; }
        }
        public IOnItemClickListener OnItemClickListener { get; set; }
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (OnItemClickListener == null) return false;
            OnItemClickListener.OnItemClick(this, view, position, id);
            return true;
        }
        public override bool PerformItemClickAt(int position)
        {
            if (position < 0 || position >= Count) throw new DeviceInputException("the list has " + Count + " items; no item " + position);
            return PerformItemClick(GetChildAt(position), position, adapter.GetItemId(position));
        }

        public override void AddView(View child) => throw new Java.Lang.RuntimeException("addView(View) is not supported in AdapterView");
        public override void AddView(View child, int index) => throw new Java.Lang.RuntimeException("addView(View, int) is not supported in AdapterView");

        void ScheduleLayout()
        {
            if (layoutPending) return;
            layoutPending = true;
            Device.Post(() => { layoutPending = false; LayoutChildren(); });
        }
        /// <summary>One child per item, each child made by the adapter (given the old child at that place to reuse).</summary>
        protected virtual void LayoutChildren()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            base.RemoveAllViews();
            for (int i = 0; i < Count; i++)
            {
                var reuse = i < old.Count ? old[i] : null;
                var child = adapter.GetView(i, reuse, this);
                if (child == null) continue;
                (child.Parent as ViewGroup)?.RemoveView(child);
                AddViewInner(child, -1);
            }
            OnLaidOut();
        }
        protected virtual void OnLaidOut() { }

        public interface IOnItemClickListener { void OnItemClick(AdapterView parent, View view, int position, long id); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual T Adapter { get => (T)RawAdapter; set => RawAdapter = value; }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IOnScrollListener scrollListener;
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool SmoothScrollbarEnabled { get; set; } = true;
        public void SetOnScrollListener(IOnScrollListener listener) => scrollListener = listener;
        protected override void OnLaidOut() => scrollListener?.OnScroll(this, FirstVisiblePosition, ChildCount, Count);

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int NumColumns { get; set; } = 1;
    }

    /// <summary>Holds a date; MinDate/MaxDate are milliseconds since 1970 as on Android.</summary>
    public class DatePicker : FrameLayout
    {
        internal static readonly long DefaultMin = Java.Util.Date.Of(new DateTime(1900, 1, 1));
        internal static readonly long DefaultMax = Java.Util.Date.Of(new DateTime(2100, 12, 31));
        internal DateTime Date = DateTime.Today;
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public long MinDate { get; set; } = DefaultMin;
        public long MaxDate { get; set; } = DefaultMax;
        public int Year => Date.Year;
        public int Month => Date.Month - 1;
        public int DayOfMonth => Date.Day;
        public void UpdateDate(int year, int month, int dayOfMonth) => Date = Clamp(new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1));
        internal static DateTime ToDate(long millis) => new Java.Util.Date(millis).Local.Date;
        internal DateTime Clamp(DateTime d) => d.Date < ToDate(MinDate) ? ToDate(MinDate) : d.Date > ToDate(MaxDate) ? ToDate(MaxDate) : d.Date;
    }

    /// <summary>Shown as a DeviceDialog of its items; Device.Menu(itemIdName) clicks one.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        DeviceDialog shown;
        public PopupMenu(Context context, View anchor) { this.context = context; Anchor = anchor; }
        public View Anchor { get; }
        public IMenu Menu { get; } = new Android.Views.Menu();
        public MenuInflater MenuInflater => new MenuInflater(context);
        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Show()
        {
            if (shown != null) return;
            var items = ((Android.Views.Menu)Menu).Items;
            shown = new DeviceDialog { Kind = "menu", Cancelable = true, Source = this };
            shown.Items.AddRange(items.Select(i => i.IdName));
            shown.Buttons.AddRange(items.Select(i => i.Title));
            shown.OnItem = name =>
            {
                var item = items.First(i => i.IdName == name);
                MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
                Dismiss();
            };
            shown.OnAnswer = title => shown?.OnItem(items.First(i => i.Title == title).IdName);
            shown.OnCancel = Dismiss;
            Device.Show(shown);
        }
        public void Dismiss()
        {
            var d = shown; shown = null;
            if (d == null) return;
            Device.Dialogs.Remove(d);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>A shown toast leaves the app: the device records it in LeftApp.</summary>
    public class Toast : Java.Lang.Object
    {
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Duration = duration };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public void SetText(string text) => Text = text;
        public void Show() => Device.Record(this);
        /// <summary>
        /// Does nothing here, while Android hides the toast if it is showing.
        /// </summary>
        public void Cancel() { }
        public override string ToString() => "toast \"" + Text + "\"";
    }
}
