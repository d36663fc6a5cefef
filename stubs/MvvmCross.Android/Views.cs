// Stand-in for MvvmCross for Android (Android binding): the target bindings of Android views
// (Text, Click, LongClick, Visibility/Visible/Hidden), the Android binding context that
// inflates a layout and applies the MvxBind attributes found in it, and the bindable list views
// (MvxAdapter, MvxListView, MvxGridView, MvxLinearLayout, MvxRecyclerView) whose items are
// inflated from their MvxItemTemplate with the item as data context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Database;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }

    /// <summary>Text of a TextView; two-way on an EditText (typing updates the source).</summary>
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        public MvxTextViewTextTargetBinding(TextView view) : base(view) { }
        TextView View => (TextView)Target;
        public override Type TargetType => typeof(string);
        public override MvxBindingMode DefaultMode => Target is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;
        protected override void SetValueImpl(object target, object value)
        {
            var text = (string)value ?? "";
            if (((TextView)target).Text != text) ((TextView)target).Text = text;
        }
        public override void SubscribeToEvents() => View.AfterTextChanged += OnAfterTextChanged;
        void OnAfterTextChanged(object sender, global::Android.Text.AfterTextChangedEventArgs e) => FireValueChanged(View?.Text);
        protected override void Dispose(bool isDisposing) { if (View != null) View.AfterTextChanged -= OnAfterTextChanged; }
    }

    /// <summary>A command run when the view is clicked (or long-clicked), if it can execute.</summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding
    {
        readonly bool _long;
        ICommand _command;
        public MvxViewClickBinding(View view, bool longClick = false) : base(view)
        {
            _long = longClick;
            if (_long) view.LongClick += OnClick; else view.Click += OnClick;
            view.Clickable = true;
        }
        public override Type TargetType => typeof(ICommand);
        /// <summary>
        /// Only the command is kept here, so in this stub the view's Enabled state never follows
        /// CanExecute; the MvvmCross click binding subscribes to the command's CanExecuteChanged
        /// and enables or disables the view to match.
        /// </summary>
        protected override void SetValueImpl(object target, object value) => _command = value as ICommand;
        void OnClick(object sender, EventArgs e) { if (_command != null && _command.CanExecute(null)) _command.Execute(null); }
        protected override void Dispose(bool isDisposing)
        {
            if (!(Target is View view)) return;
            if (_long) view.LongClick -= OnClick; else view.Click -= OnClick;
        }
    }

    /// <summary>"Visibility" takes a ViewStates, a bool or any value (truthy: Visible, else Gone);
    /// "Visible" a truthy value; "Hidden" the reverse of Visible.</summary>
    public class MvxViewVisibilityBinding : MvxAndroidTargetBinding
    {
        readonly bool _hidden;
        public MvxViewVisibilityBinding(View view, bool hidden = false) : base(view) { _hidden = hidden; }
        public override Type TargetType => typeof(object);
        protected override void SetValueImpl(object target, object value)
        {
            ViewStates state;
            if (value is ViewStates s) state = s;
            else if (value != null && value.GetType().IsEnum && Enum.GetName(value.GetType(), value) is string name && name != "Visible")
                state = name == "Hidden" || name == "Invisible" ? ViewStates.Invisible : ViewStates.Gone;
            else state = MvxVisibilityConverters.IsTruthy(value) ? ViewStates.Visible : ViewStates.Gone;
            if (_hidden) state = state == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
            ((View)target).Visibility = state;
        }
    }

    /// <summary>The built-in targets of Android views, by name.</summary>
    public static class MvxAndroidTargets
    {
        public static IMvxTargetBinding Create(object target, string name)
        {
            switch (name)
            {
                case "Text" when target is TextView t: return new MvxTextViewTextTargetBinding(t);
                case "Click" when target is View v: return new MvxViewClickBinding(v);
                case "LongClick" when target is View v: return new MvxViewClickBinding(v, true);
                case "Visibility" when target is View v: return new MvxViewVisibilityBinding(v);
                case "Visible" when target is View v: return new MvxViewVisibilityBinding(v);
                case "Hidden" when target is View v: return new MvxViewVisibilityBinding(v, true);
                default: return null;
            }
        }

        public static string DefaultTargetName(object target) =>
            target is Button ? "Click" : target is TextView ? "Text"
            : target is MvxListView || target is MvxGridView || target is MvxLinearLayout || target is IMvxAdapter
              || target is MvvmCross.DroidX.RecyclerView.MvxRecyclerView ? "ItemsSource"
            : target is View ? "Click" : "Text";
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }
        Context Context { get; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    /// <summary>Inflates layouts through the device and binds each view's MvxBind attribute to the data context.</summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        static MvxAndroidBindingContext()
        {
            MvxFullBinding.UiDispatcher = Device.RunOnUiThread;
            MvxTargetBindingFactoryRegistry.PlatformTargets = MvxAndroidTargets.Create;
            MvxTargetBindingFactoryRegistry.DefaultTargetName = MvxAndroidTargets.DefaultTargetName;
        }

        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : base(source)
        {
            Context = context;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public Context Context { get; }
        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            View view;
            using (MvxAndroidBindingContextHelpers.Push(this))
                view = (LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(Context)).Inflate(resourceId, viewGroup, false);
            BindTree(view);
            if (viewGroup == null || !attachToRoot) return view;
            viewGroup.AddView(view);
            return viewGroup;
        }

        /// <summary>Binds the view and its children; list views make (and bind) their own children.</summary>
        void BindTree(View view)
        {
            var text = view.Attributes?.GetAttributeValue(null, "MvxBind");
            if (!string.IsNullOrWhiteSpace(text)) Bind(view, text);
            if (view is ViewGroup group && !(view is AdapterView) && !(view is MvxLinearLayout) && !(view is MvvmCross.DroidX.RecyclerView.MvxRecyclerView))
                foreach (var child in Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList()) BindTree(child);
        }
    }

    /// <summary>The binding context whose layout is being inflated (MvxAdapter(Context) takes it).</summary>
    public static class MvxAndroidBindingContextHelpers
    {
        [ThreadStatic] static Stack<IMvxAndroidBindingContext> _stack;

        public static IMvxAndroidBindingContext Current() => _stack != null && _stack.Count > 0 ? _stack.Peek() : null;

        public static IDisposable Push(IMvxAndroidBindingContext context)
        {
            (_stack ?? (_stack = new Stack<IMvxAndroidBindingContext>())).Push(context);
            return new Pop();
        }

        sealed class Pop : IDisposable { public void Dispose() => _stack.Pop(); }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxAdapter : IListAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        object GetRawItem(int position);
        int GetPosition(object item);
        IMvxAndroidBindingContext BindingContext { get; }
        void NotifyDataSetChanged();
    }

    public static class MvxAttributeHelpers
    {
        /// <summary>The layout id named by local:MvxItemTemplate="@layout/name" (0 when none).</summary>
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs)
        {
            var value = attrs?.GetAttributeValue(null, "MvxItemTemplate");
            if (string.IsNullOrEmpty(value)) return 0;
            return context.Resources.GetIdentifier(value.Substring(value.IndexOf('/') + 1), "layout", context.PackageName);
        }
    }

    /// <summary>One item's view: the item template inflated inside it, bound to the item.</summary>
    public class MvxListItemView : FrameLayout, IMvxBindingContextOwner
    {
        readonly IMvxAndroidBindingContext _bindingContext;

        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId) : base(context)
        {
            _bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            TemplateId = templateId;
            Content = _bindingContext.BindingInflate(templateId, parent, false);
            AddView(Content);
        }

        public int TemplateId { get; }
        public View Content { get; }
        public IMvxBindingContext BindingContext { get => _bindingContext; set => throw new NotSupportedException("The item's binding context is fixed"); }
        public object DataContext { get => _bindingContext.DataContext; set => _bindingContext.DataContext = value; }

        /// <summary>A click the list does not take goes to the item's own view (e.g. its Click binding).</summary>
        public override bool PerformClick() => base.PerformClick() || (Content?.PerformClick() ?? false);
    }

    /// <summary>Items of ItemsSource (refreshed on INotifyCollectionChanged) shown through the item template.</summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        IEnumerable _itemsSource;

        public MvxAdapter(Context context) : this(context, MvxAndroidBindingContextHelpers.Current()) { }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext
                ?? (context as IMvxBindingContextOwner)?.BindingContext as IMvxAndroidBindingContext
                ?? new MvxAndroidBindingContext(context, context as IMvxLayoutInflaterHolder);
        }

        public Context Context { get; }
        public IMvxAndroidBindingContext BindingContext { get; }
        public int ItemTemplateId { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (_itemsSource is INotifyCollectionChanged oldObservable) oldObservable.CollectionChanged -= OnItemsSourceCollectionChanged;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged newObservable) newObservable.CollectionChanged += OnItemsSourceCollectionChanged;
            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MvxFullBinding.UiDispatcher(NotifyDataSetChanged);

        public override int Count => _itemsSource is ICollection c ? c.Count : _itemsSource?.Cast<object>().Count() ?? 0;
        public virtual object GetRawItem(int position) => _itemsSource is IList l ? l[position] : _itemsSource?.Cast<object>().ElementAt(position);
        public virtual int GetPosition(object item) => _itemsSource?.Cast<object>().ToList().IndexOf(item) ?? -1;
        public override Java.Lang.Object GetItem(int position) => new MvxJavaContainer(GetRawItem(position));
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent, ItemTemplateId);

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            if (_itemsSource == null) return null;
            return GetBindableView(convertView, GetRawItem(position), parent, templateId);
        }

        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (templateId == 0)
                return new TextView(Context) { Text = dataContext?.ToString() ?? "" };
            if (convertView is MvxListItemView reused && reused.TemplateId == templateId)
            {
                reused.DataContext = dataContext;
                return reused;
            }
            return CreateBindableView(dataContext, parent, templateId);
        }

        protected virtual MvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
            => new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
    }

    /// <summary>The raw item wrapped as a Java object (AdapterView.GetItemAtPosition).</summary>
    public class MvxJavaContainer : Java.Lang.Object
    {
        public MvxJavaContainer(object obj) { Object = obj; }
        public object Object { get; }
        public override string ToString() => Object?.ToString();
    }

    /// <summary>What MvxListView and MvxGridView share: the adapter swap and the item commands.</summary>
    static class MvxAdapterViewHelpers
    {
        public static void Setup(AbsListView view, Context context, IAttributeSet attrs, IMvxAdapter adapter, Action<IMvxAdapter> setAdapter)
        {
            if (adapter == null) return;
            adapter.ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            setAdapter(adapter);
        }

        /// <summary>As MvvmCross: the new adapter takes the items and, when it has none, the template of the old one.</summary>
        public static void SwapAdapter(IMvxAdapter existing, IMvxAdapter value)
        {
            if (existing == null || value == null) return;
            if (value.ItemTemplateId == 0) value.ItemTemplateId = existing.ItemTemplateId;
            if (existing.ItemsSource != null) value.ItemsSource = existing.ItemsSource;
        }

        public static void Execute(ICommand command, IMvxAdapter adapter, int position)
        {
            if (command == null || adapter == null) return;
            var item = adapter.GetRawItem(position);
            if (command.CanExecute(item)) command.Execute(item);
        }
    }

    public class MvxListView : ListView
    {
        ICommand _itemClick;
        bool _itemClickHooked;

        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }
        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
            => MvxAdapterViewHelpers.Setup(this, context, attrs, adapter, a => Adapter = a);

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set { var existing = Adapter; if (existing == value) return; MvxAdapterViewHelpers.SwapAdapter(existing, value); base.Adapter = value; }
        }

        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter?.ItemTemplateId ?? 0; set { Adapter.ItemTemplateId = value; Adapter.NotifyDataSetChanged(); } }

        /// <summary>Run with the item; as in MvvmCross it takes the list's item-click listener once set.</summary>
        public new ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                _itemClick = value;
                if (value == null || _itemClickHooked) return;
                _itemClickHooked = true;
                base.ItemClick += (s, e) => MvxAdapterViewHelpers.Execute(_itemClick, Adapter, e.Position);
            }
        }

        /// <summary>With no item-click listener, the device's item input clicks the row itself.</summary>
        public override bool PerformItemClickAt(int position) => base.PerformItemClickAt(position) || (GetChildAt(position)?.PerformClick() ?? false);
    }

    public class MvxGridView : GridView
    {
        ICommand _itemClick;
        bool _itemClickHooked;

        public MvxGridView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }
        public MvxGridView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
            => MvxAdapterViewHelpers.Setup(this, context, attrs, adapter, a => Adapter = a);

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set { var existing = Adapter; if (existing == value) return; MvxAdapterViewHelpers.SwapAdapter(existing, value); base.Adapter = value; }
        }

        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter?.ItemTemplateId ?? 0; set { Adapter.ItemTemplateId = value; Adapter.NotifyDataSetChanged(); } }

        public new ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                _itemClick = value;
                if (value == null || _itemClickHooked) return;
                _itemClickHooked = true;
                base.ItemClick += (s, e) => MvxAdapterViewHelpers.Execute(_itemClick, Adapter, e.Position);
            }
        }

        public override bool PerformItemClickAt(int position) => base.PerformItemClickAt(position) || (GetChildAt(position)?.PerformClick() ?? false);
    }

    /// <summary>Keeps a view group's children one per item of an adapter (rebuilt when the items
    /// change); clicking a child runs ItemClick with its item, or, with no ItemClick, clicks the
    /// item's own view.</summary>
    public sealed class MvxAdapterChildren
    {
        sealed class Watcher : DataSetObserver
        {
            readonly MvxAdapterChildren _owner;
            public Watcher(MvxAdapterChildren owner) { _owner = owner; }
            public override void OnChanged() => _owner.Refill();
            public override void OnInvalidated() => _owner.Refill();
        }

        readonly ViewGroup _group;
        readonly Watcher _watcher;
        IMvxAdapter _adapter;

        public MvxAdapterChildren(ViewGroup group) { _group = group; _watcher = new Watcher(this); }

        public ICommand ItemClick { get; set; }

        public IMvxAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter == value) return;
                MvxAdapterViewHelpers.SwapAdapter(_adapter, value);
                _adapter?.UnregisterDataSetObserver(_watcher);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_watcher);
                Refill();
            }
        }

        public void Refill()
        {
            var old = Enumerable.Range(0, _group.ChildCount).Select(_group.GetChildAt).ToList();
            _group.RemoveAllViews();
            if (_adapter == null) return;
            for (int i = 0; i < _adapter.Count; i++)
            {
                var child = _adapter.GetView(i, i < old.Count ? old[i] : null, _group);
                if (child == null) continue;
                if (!old.Contains(child))
                {
                    child.Click += (s, e) => { if (ItemClick != null) RunOn(ItemClick, child); else (child as MvxListItemView)?.Content?.PerformClick(); };
                }
                _group.AddView(child);
            }
        }

        void RunOn(ICommand command, View child)
        {
            var position = _group.IndexOfChild(child);
            if (position >= 0) MvxAdapterViewHelpers.Execute(command, _adapter, position);
        }

        public static IMvxAdapter NewAdapter(Context context, IAttributeSet attrs)
            => new MvxAdapter(context) { ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs) };
    }

    /// <summary>A LinearLayout holding one child per item of ItemsSource, made from MvxItemTemplate.</summary>
    public class MvxLinearLayout : LinearLayout
    {
        readonly MvxAdapterChildren _children;

        public MvxLinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, MvxAdapterChildren.NewAdapter(context, attrs)) { }
        public MvxLinearLayout(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            _children = new MvxAdapterChildren(this) { Adapter = adapter };
        }

        public IMvxAdapter Adapter { get => _children.Adapter; set => _children.Adapter = value; }
        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter?.ItemTemplateId ?? 0; set { Adapter.ItemTemplateId = value; _children.Refill(); } }
        public ICommand ItemClick { get => _children.ItemClick; set => _children.ItemClick = value; }
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    using AndroidX.RecyclerView.Widget;

    /// <summary>A RecyclerView bound like MvxLinearLayout: one child per item of ItemsSource, made from
    /// MvxItemTemplate (or ItemTemplateId); ItemClick runs with the item.</summary>
    public class MvxRecyclerView : RecyclerView
    {
        readonly MvxAdapterChildren _children;

        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _children = new MvxAdapterChildren(this) { Adapter = MvxAdapterChildren.NewAdapter(context, attrs) };
        }

        /// <summary>
        /// This Adapter is an IMvxAdapter list adapter whose item views are added straight to the
        /// recycler view as children through MvxAdapterChildren. In MvvmCross, the MvxRecyclerView
        /// adapter is an IMvxRecyclerAdapter, a RecyclerView.Adapter, and its item views come from
        /// view holders that the layout manager creates and recycles.
        /// </summary>
        public IMvxAdapter Adapter { get => _children.Adapter; set => _children.Adapter = value; }
        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter?.ItemTemplateId ?? 0; set { Adapter.ItemTemplateId = value; _children.Refill(); } }
        public ICommand ItemClick { get => _children.ItemClick; set => _children.ItemClick = value; }
    }
}
