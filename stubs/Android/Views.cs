// Stand-in for Android (Mono.Android): Android.Views (views, view groups, menus, the layout inflater that
// reads the app's Resources/layout XML), Android.Views.InputMethods and Android.Text. No drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5,
        AdjustUnspecified = 0, AdjustResize = 0x10, AdjustPan = 0x20, AdjustNothing = 0x30,
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; X = x; Y = y; }
        public MotionEventActions Action { get; }
        public float X { get; }
        public float Y { get; }
    }

    public interface IViewParent { void RequestDisallowInterceptTouchEvent(bool disallowIntercept); IViewParent Parent { get; } }

    public class InflateException : Android.Util.AndroidRuntimeException { public InflateException(string message) : base(message) { } }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly IBinder windowToken = new Binder();
        IOnClickListener clickListener;
        IOnTouchListener touchListener;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { Attributes = attrs; ApplyXml(attrs); }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Context Context { get; }
        /// <summary>Stand-in: the XML attributes this view was inflated from (null when made in code).</summary>
        public IAttributeSet Attributes { get; internal set; }
        public int Id { get; set; } = NoId;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; } = true;
        public bool Selected { get; set; }
        public float Alpha { get; set; } = 1;
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
        /// <summary>
        /// Every view shares one binder as WindowToken in this stub; Android gives null for a view
        /// that is not attached to a window, and the window's own token otherwise.
        /// </summary>
        public IBinder WindowToken => windowToken;
        /// <summary>Stand-in: the drawable set by SetBackgroundResource.</summary>
        public int BackgroundResource { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public bool IsFocused => Context is Android.App.Activity a && a.CurrentFocus == this;
        /// <summary>
        /// This stub checks only visibility up the parent chain, so a detached view that is visible
        /// counts as shown; Android's IsShown gives false when the chain of parents ends before
        /// reaching a window.
        /// </summary>
        public bool IsShown { get { for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false; return true; } }

        public event EventHandler Click;
        public event EventHandler LongClick;
        public void SetOnClickListener(IOnClickListener listener) { clickListener = listener; Clickable = true; }
        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;
        public virtual bool PerformClick()
        {
            var handled = clickListener != null || Click != null;
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return handled;
        }
        public bool PerformLongClick() { LongClick?.Invoke(this, EventArgs.Empty); return LongClick != null; }
        /// <summary>
        /// In this stub a touch listener that returns false ends the dispatch without OnTouchEvent,
        /// and a disabled view still reaches its listener; Android calls OnTouchEvent when the
        /// listener returns false and skips the listener for disabled views.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e) => touchListener?.OnTouch(this, e) ?? OnTouchEvent(e);
        /// <summary>
        /// Always false in this stub; Android's default OnTouchEvent handles presses on clickable
        /// views, calling PerformClick on release and returning true for them.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        /// <summary>Stand-in hook: the device's Item(idName, position) calls it. List views call their
        /// item-click listener; a plain view group clicks its child at that position.</summary>
        public virtual bool PerformItemClickAt(int position) => false;
        /// <summary>Stand-in hook: extra words the device prints after this view on the screen (null: none).</summary>
        public virtual string ScreenState => null;

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        /// <summary>
        /// The colour is dropped in this stub; Android replaces the background with a colour
        /// drawable.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        /// <summary>
        /// This stub always moves focus and returns true; Android returns false and leaves focus
        /// where it is when the view is not focusable, not visible or disabled.
        /// </summary>
        public bool RequestFocus() { if (Context is Android.App.Activity a) a.CurrentFocus = this; return true; }
        public void ClearFocus() { if (Context is Android.App.Activity a && a.CurrentFocus == this) a.CurrentFocus = null; }
        /// <summary>
        /// Invalidate and RequestLayout do nothing here, as nothing is drawn or measured; Android
        /// schedules a redraw or a layout pass.
        /// </summary>
        public void Invalidate() { }
        public void RequestLayout() { }
        public bool Post(Action action) { Device.Post(action); return true; }

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        /// <summary>Applies the common android: attributes (id, visibility, enabled, clickable).</summary>
        protected virtual void ApplyXml(IAttributeSet attrs)
        {
            var id = attrs?.GetAttributeValue(AndroidNs, "id");
            if (id != null && id.Contains('/')) Id = Device.ResourceId("id", id.Substring(id.IndexOf('/') + 1), true);
            switch (attrs?.GetAttributeValue(AndroidNs, "visibility"))
            {
                case "gone": Visibility = ViewStates.Gone; break;
                case "invisible": Visibility = ViewStates.Invisible; break;
            }
            if (attrs?.GetAttributeValue(AndroidNs, "enabled") == "false") Enabled = false;
            if (attrs?.GetAttributeValue(AndroidNs, "clickable") == "true") Clickable = true;
        }
        internal void ApplyXmlFrom(IAttributeSet attrs) { Attributes = attrs; ApplyXml(attrs); }
        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The default style attribute is ignored here, as in the View constructor taking it;
        /// Android applies that style's values under the XML attributes.
        /// </summary>
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);
        IViewParent IViewParent.Parent => Parent;
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddViewInner(child, index);
        public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, -1); }
        public virtual void AddView(View child, int index, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, index); }
        public virtual void RemoveView(View view) { if (children.Remove(view)) view.Parent = null; }
        public virtual void RemoveViewAt(int index) => RemoveView(GetChildAt(index));
        public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }

        /// <summary>Adds without the checks of AddView (list views fill themselves through it).</summary>
        protected internal void AddViewInner(View child, int index)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // This stub appends when the index is beyond ChildCount; Android's ViewGroup throws
            // IndexOutOfBoundsException for that index, and only a negative index appends.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }
        public override bool PerformItemClickAt(int position) => GetChildAt(position)?.PerformClick() ?? false;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        void Clear();
    }

    /// <summary>Stand-in menu item: id, id name and title from the menu XML.</summary>
    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string idName, string title) { ItemId = id; IdName = idName; Title = title; }
        public int ItemId { get; }
        public string IdName { get; }
        public string Title { get; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public override string ToString() => IdName + " \"" + Title + "\"";
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public void Clear() => Items.Clear();
    }

    /// <summary>Reads Resources/menu/&lt;name&gt;.xml (items, also inside groups).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }
        public void Inflate(int menuRes, IMenu menu)
        {
            var xml = XDocument.Load(Device.ResourceFile("menu", menuRes));
            XNamespace a = View.AndroidNs;
            // Items of a submenu (an item inside a menu inside an item) are skipped, and their
            // parent item is added as a plain item; Android builds a SubMenu holding them.
            foreach (var item in xml.Descendants("item").Where(e => e.Parent?.Parent?.Name.LocalName != "item"))
            {
                var id = (string)item.Attribute(a + "id") ?? "";
                var name = id.Contains('/') ? id.Substring(id.IndexOf('/') + 1) : id;
                ((Menu)menu).Items.Add(new MenuItem(name == "" ? 0 : Device.ResourceId("id", name, true), name, Device.ResolveText((string)item.Attribute(a + "title"))));
            }
        }
    }

    /// <summary>Inflates the app's layouts: tag names are Android widget names, full type names,
    /// [Register] names or C# type names; views are made with their (Context, IAttributeSet) constructor
    /// (else (Context)) unless a factory makes them, and keep their XML attributes.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly ConditionalWeakTable<Context, LayoutInflater> perContext = new ConditionalWeakTable<Context, LayoutInflater>();
        protected LayoutInflater(Context context) { Context = context; }
        public static LayoutInflater From(Context context) => perContext.GetValue(context, c => new LayoutInflater(c));
        public Context Context { get; }
        public IFactory Factory { get; set; }
        public IFactory2 Factory2 { get; set; }
        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext) { Factory = Factory, Factory2 = Factory2 };

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var top = XDocument.Load(Device.ResourceFile("layout", resource), LoadOptions.SetLineInfo).Root;
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(top, root);
                return root;
            }
            var view = CreateViewFromTag(root, top);
            InflateChildren(top, view);
            view.FinishInflate();
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        void InflateChildren(XElement element, View parent)
        {
            foreach (var child in element.Elements())
            {
                var tag = child.Name.LocalName;
                if (tag == "requestFocus") { parent.RequestFocus(); continue; }
                if (!(parent is ViewGroup group)) throw new InflateException(Where(child) + "<" + tag + "> inside " + parent.GetType().Name + ", which is not a ViewGroup");
                if (tag == "include")
                {
                    var layout = (string)child.Attribute("layout") ?? "";
                    // An included layout whose root is <merge> throws in this stub, since it is
                    // inflated with attachToRoot false; Android adds the merge's children to the
                    // group. Of the include tag's own attributes only android:id is applied,
                    // whereas Android also takes its visibility and layout sizes.
                    var included = Inflate(Device.ResourceId("layout", layout.Substring(layout.IndexOf('/') + 1), false), group, false);
                    if (included != group)
                    {
                        var id = (string)child.Attribute(XName.Get("id", View.AndroidNs));
                        if (id != null) included.Id = Device.ResourceId("id", id.Substring(id.IndexOf('/') + 1), true);
                        group.AddViewInner(included, -1);
                    }
                    continue;
                }
                var view = CreateViewFromTag(group, child);
                InflateChildren(child, view);
                view.FinishInflate();
                group.AddViewInner(view, -1);
            }
        }

        static string Where(XElement e) => "Binary XML file line #" + ((System.Xml.IXmlLineInfo)e).LineNumber + ": ";

        View CreateViewFromTag(View parent, XElement element)
        {
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var attrs = new XmlAttributeSet(element);
            View view = null;
            try
            {
                view = Factory2?.OnCreateView(parent, name, Context, attrs) ?? Factory?.OnCreateView(name, Context, attrs);
                if (view == null)
                {
                    var type = Device.ViewType(name) ?? throw new InflateException(Where(element) + "Error inflating class " + name + " (no such view type)");
                    var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                    if (withAttrs != null) view = (View)withAttrs.Invoke(new object[] { Context, attrs });
                    else
                    {
                        var plain = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(Context.GetType()))
                            ?? throw new InflateException(Where(element) + "Error inflating class " + name + " (no (Context, IAttributeSet) or (Context) constructor)");
                        view = (View)plain.Invoke(new object[] { Context });
                    }
                }
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw new InflateException(Where(element) + "Error inflating class " + name + ": " + e.InnerException?.Message) { Source = e.InnerException?.ToString() };
            }
            if (view.Attributes == null) view.ApplyXmlFrom(attrs);
            return view;
        }

        public interface IFactory { View OnCreateView(string name, Context context, IAttributeSet attrs); }
        public interface IFactory2 : IFactory { View OnCreateView(View parent, string name, Context context, IAttributeSet attrs); }

        sealed class XmlAttributeSet : IAttributeSet
        {
            readonly List<XAttribute> list;
            public XmlAttributeSet(XElement e) { list = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }
            public int AttributeCount => list.Count;
            public string GetAttributeName(int index) => list[index].Name.LocalName;
            public string GetAttributeValue(int index) => list[index].Value;
            public string GetAttributeValue(string namespaceUri, string name) =>
                list.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
            public bool GetAttributeBooleanValue(string ns, string attribute, bool defaultValue) => bool.TryParse(GetAttributeValue(ns, attribute), out var b) ? b : defaultValue;
            public int GetAttributeIntValue(string ns, string attribute, int defaultValue) => int.TryParse(GetAttributeValue(ns, attribute), out var i) ? i : defaultValue;
            public override string ToString() => string.Join(" ", list.Select(a => a.Name.LocalName + "=\"" + a.Value + "\""));
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { Device.KeyboardShown = false; return true; }
        public bool ShowSoftInput(View view, ShowFlags flags) { Device.KeyboardShown = true; return true; }
    }
}

namespace Android.Text
{
    public interface IEditable : Java.Lang.ICharSequence { }

    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        readonly string text;
        public SpannableStringBuilder(string text) { this.text = text ?? ""; }
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
        public override string ToString() => text;
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
}
