// Stand-in for MvvmCross for Android (the MvvmCross.Binding part): binding descriptions as
// written in MvxBind ("Text OrderId; Click GoCommand, Converter=X"), source paths observed
// through INotifyPropertyChanged, value converters found by name, target bindings, the
// binding context and the fluent binding sets (CreateBindingSet/Bind/For/To/Apply).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    /// <summary>
    /// Turns binding text such as "Text Name, Converter=X; Click Go" into binding descriptions,
    /// which the binding context pairs with target bindings from the factory registry: custom
    /// factories are tried first, then the platform's own, then a writable property of that name.
    /// Each MvxFullBinding then joins one target to an MvxSourcePath on the data context. The path
    /// re-subscribes to INotifyPropertyChanged along its steps whenever one of them changes, and it
    /// pushes the new value through the optional converter to the target. Two-way and
    /// one-way-to-source bindings also write the view's changes back through ConvertBack to the
    /// last property of the path. Setting DataContext on the context re-attaches every registered
    /// binding. Fluent sets collect the same descriptions in code and create them all on Apply.
    /// </summary>
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }

    /// <summary>One binding as written: target name, source path, converter, mode, fallback.</summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public string SourcePath { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
        public MvxBindingMode Mode { get; set; }

        /// <summary>Parses MvvmCross's Swiss syntax: "Target Path[, Converter=Name][, ConverterParameter=x][, FallbackValue=x][, Mode=TwoWay]; ...".</summary>
        public static List<MvxBindingDescription> Parse(string text)
        {
            var result = new List<MvxBindingDescription>();
            foreach (var part in SplitOutside(text ?? "", ';'))
            {
                var pieces = SplitOutside(part, ',');
                if (pieces.Count == 0 || pieces[0].Trim().Length == 0) continue;
                var head = pieces[0].Trim();
                var space = head.IndexOfAny(new[] { ' ', '\t' });
                var description = new MvxBindingDescription
                {
                    TargetName = space < 0 ? head : head.Substring(0, space),
                    SourcePath = space < 0 ? "" : head.Substring(space + 1).Trim()
                };
                foreach (var option in pieces.Skip(1))
                {
                    var eq = option.IndexOf('=');
                    if (eq < 0) throw new FormatException("MvxBind: '" + option.Trim() + "' in '" + part.Trim() + "' is not Name=Value");
                    var key = option.Substring(0, eq).Trim();
                    var value = Unquote(option.Substring(eq + 1).Trim());
                    switch (key)
                    {
                        case "Converter": description.Converter = MvxValueConverterRegistry.Current.Find(value); break;
                        case "ConverterParameter": description.ConverterParameter = value; break;
                        case "FallbackValue": description.FallbackValue = value; break;
                        case "Mode": description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true); break;
                        default: throw new FormatException("MvxBind: unknown option " + key + " in '" + part.Trim() + "'");
                    }
                }
                result.Add(description);
            }
            return result;
        }

        static string Unquote(string s) => s.Length >= 2 && (s[0] == '\'' || s[0] == '"') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s;

        static List<string> SplitOutside(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
                if (c == '\'' || c == '"') quote = c;
                else if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                else if (c == separator && depth == 0) { parts.Add(text.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        public override string ToString() => TargetName + " " + SourcePath;
    }

    /// <summary>Value converters by name. A name N finds one added by the setup, else a loaded
    /// class named NValueConverter, NConverter or N that implements IMvxValueConverter.</summary>
    public class MvxValueConverterRegistry
    {
        public static MvxValueConverterRegistry Current { get; set; } = new MvxValueConverterRegistry();

        readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter) => _converters[name] = converter;

        public IMvxValueConverter Find(string name)
        {
            if (_converters.TryGetValue(name, out var found)) return found;
            // The search runs lazily, the first time a name is asked for, over every non-dynamic
            // loaded assembly. MvvmCross instead fills its registry during setup from the app's
            // converter assemblies. Whatever is found is cached under the requested name.
            var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null)
                .ToList();
            var type = new[] { name + "ValueConverter", name + "Converter", name }
                .Select(n => types.FirstOrDefault(t => t.Name == n)).FirstOrDefault(t => t != null);
            found = type != null ? (IMvxValueConverter)Activator.CreateInstance(type) : MvxVisibilityConverters.Find(name);
            if (found == null) throw new InvalidOperationException("MvxBind: no value converter named " + name);
            return _converters[name] = found;
        }
    }

    /// <summary>The Visibility plugin's "Visibility" and "InvertedVisibility" converters: truthy values
    /// (true, non-zero, non-empty, non-null) give Visible, the others Gone (inverted: the reverse).</summary>
    public class MvxVisibilityConverters : IMvxValueConverter
    {
        readonly bool _inverted;
        MvxVisibilityConverters(bool inverted) { _inverted = inverted; }

        public static IMvxValueConverter Find(string name) =>
            name == "Visibility" ? new MvxVisibilityConverters(false) : name == "InvertedVisibility" ? new MvxVisibilityConverters(true) : null;

        public static bool IsTruthy(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return s.Length > 0;
                case System.Collections.ICollection c: return c.Count > 0;
                case IConvertible n when value.GetType().IsPrimitive || value is decimal || value.GetType().IsEnum:
                    return System.Convert.ToDouble(n, CultureInfo.InvariantCulture) != 0;
                default: return true;
            }
        }

        /// <summary>
        /// The result is a plain bool, which the target converts to its own type. The Visibility
        /// plugin's converters give a visibility value instead, which the platform then maps to the
        /// view's visibility.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => IsTruthy(value) != _inverted;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>Conversion of a bound value to the type a target or source property takes.</summary>
    public static class MvxValueConversion
    {
        public static object To(object value, Type type)
        {
            if (type == null || type == typeof(object)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null) return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var target = underlying ?? type;
            if (target == typeof(string)) return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (target.IsEnum)
                return value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, System.Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            if (value is string text && text.Length == 0 && target.IsValueType) return Activator.CreateInstance(target);
            if (value is IConvertible) return System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            return value;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) { Value = value; }
        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        /// <summary>Starts reporting the view's own changes (two-way bindings) through ValueChanged.</summary>
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target) { Target = target; }
        public object Target { get; private set; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public abstract void SetValue(object value);
        public virtual void SubscribeToEvents() { }
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        public void Dispose() { Dispose(true); Target = null; }
        protected virtual void Dispose(bool isDisposing) { }
    }

    /// <summary>Converts the value to TargetType, then sets it through SetValueImpl; the view's
    /// own changes made while setting are not reported back.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        bool _setting;
        protected MvxConvertingTargetBinding(object target) : base(target) { }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null) return;
            _setting = true;
            try { SetValueImpl(target, MvxValueConversion.To(value, TargetType)); }
            finally { _setting = false; }
        }

        protected abstract void SetValueImpl(object target, object value);

        protected new void FireValueChanged(object newValue) { if (!_setting) base.FireValueChanged(newValue); }
    }

    /// <summary>A public property of the target (e.g. ItemsSource, ItemClick, Hint, Enabled).</summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        readonly PropertyInfo _property;
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : base(target) { _property = property; }
        public override Type TargetType => _property.PropertyType;
        protected override void SetValueImpl(object target, object value) => _property.SetValue(target, value);

        /// <summary>The most derived public instance property of that name (hidden ones skipped).</summary>
        public static PropertyInfo Find(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class;
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    /// <summary>Target bindings by name: custom factories first (most derived view type wins), then
    /// the platform's own (added by the Android part), then a settable property of that name.</summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        public static MvxTargetBindingFactoryRegistry Current { get; set; } = new MvxTargetBindingFactoryRegistry();

        readonly List<(Type Type, string Name, Func<object, IMvxTargetBinding> Create)> _factories = new List<(Type, string, Func<object, IMvxTargetBinding>)>();

        /// <summary>The platform's built-in targets (Text, Click, Visibility, ...); null when it has none for the pair.</summary>
        public static Func<object, string, IMvxTargetBinding> PlatformTargets { get; set; }

        /// <summary>The target a fluent binding without For() binds (set by the platform part).</summary>
        public static Func<object, string> DefaultTargetName { get; set; } = target => "Text";

        public void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class
            => _factories.Add((typeof(TView), customName, o => creator((TView)o)));

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null) return false;
            var custom = _factories.Where(f => f.Name == targetName && f.Type.IsInstanceOfType(target))
                .OrderByDescending(f => Depth(f.Type)).FirstOrDefault();
            binding = custom.Create?.Invoke(target) ?? PlatformTargets?.Invoke(target, targetName);
            if (binding == null && MvxPropertyInfoTargetBinding.Find(target.GetType(), targetName) is PropertyInfo p && p.CanWrite)
                binding = new MvxPropertyInfoTargetBinding(target, p);
            return binding != null;
        }

        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }
    }
}

namespace MvvmCross.Binding.Bindings
{
    /// <summary>A source path ("A.B", "[Key]", "Items[0]", "" or "." for the data context itself),
    /// followed through INotifyPropertyChanged: Changed is raised when any step of it changes.</summary>
    public class MvxSourcePath : IDisposable
    {
        readonly List<(string Name, string Index)> _steps = new List<(string, string)>();
        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _root;

        public MvxSourcePath(string path)
        {
            path = (path ?? "").Trim();
            if (path == ".") path = "";
            foreach (var part in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var bracket = part.IndexOf('[');
                var name = bracket < 0 ? part : part.Substring(0, bracket);
                if (name.Length > 0) _steps.Add((name, null));
                if (bracket >= 0) _steps.Add((null, part.Substring(bracket + 1, part.LastIndexOf(']') - bracket - 1).Trim('\'', '"')));
            }
        }

        public event Action Changed;

        public void Attach(object root)
        {
            _root = root;
            Resubscribe();
        }

        void Resubscribe()
        {
            Unsubscribe();
            var current = _root;
            foreach (var step in _steps)
            {
                if (current == null) break;
                if (current is INotifyPropertyChanged inpc)
                {
                    var watched = step.Name ?? "Item[]";
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == watched) { Resubscribe(); Changed?.Invoke(); }
                    };
                    inpc.PropertyChanged += handler;
                    _subscriptions.Add((inpc, handler));
                }
                if (!TryStep(current, step, out current)) break;
            }
        }

        void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions) source.PropertyChanged -= handler;
            _subscriptions.Clear();
        }

        public bool TryGetValue(out object value)
        {
            value = _root;
            foreach (var step in _steps)
                if (value == null || !TryStep(value, step, out value)) { value = null; return false; }
            return true;
        }

        /// <summary>Sets the last step (a property) of the path, converted to its type.</summary>
        public bool TrySetValue(object value)
        {
            if (_steps.Count == 0 || _steps[_steps.Count - 1].Name == null) return false;
            object parent = _root;
            foreach (var step in _steps.Take(_steps.Count - 1))
                if (parent == null || !TryStep(parent, step, out parent)) return false;
            var property = parent == null ? null : MvxPropertyInfoTargetBinding.Find(parent.GetType(), _steps[_steps.Count - 1].Name);
            if (property == null || !property.CanWrite) return false;
            property.SetValue(parent, MvxValueConversion.To(value, property.PropertyType));
            return true;
        }

        /// <summary>The declared type at the end of the path (object when unknown).</summary>
        public Type SourceType
        {
            get
            {
                object parent = _root;
                foreach (var step in _steps.Take(Math.Max(0, _steps.Count - 1)))
                    if (parent == null || !TryStep(parent, step, out parent)) return typeof(object);
                if (_steps.Count == 0) return _root?.GetType() ?? typeof(object);
                var last = _steps[_steps.Count - 1];
                return last.Name != null && parent != null ? MvxPropertyInfoTargetBinding.Find(parent.GetType(), last.Name)?.PropertyType ?? typeof(object) : typeof(object);
            }
        }

        static bool TryStep(object source, (string Name, string Index) step, out object value)
        {
            value = null;
            if (step.Name != null)
            {
                var property = MvxPropertyInfoTargetBinding.Find(source.GetType(), step.Name);
                if (property == null || property.GetIndexParameters().Length > 0) return false;
                value = property.GetValue(source);
                return true;
            }
            if (source is System.Collections.IList list && int.TryParse(step.Index, out var i))
            {
                if (i < 0 || i >= list.Count) return false;
                value = list[i];
                return true;
            }
            var indexer = source.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
            if (indexer == null) return false;
            value = indexer.GetValue(source, new[] { MvxValueConversion.To(step.Index, indexer.GetIndexParameters()[0].ParameterType) });
            return true;
        }

        public void Dispose() { Unsubscribe(); _root = null; }
    }

    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { get; set; }
    }

    /// <summary>Joins a source path of the data context to a target binding: the target follows the
    /// source (on the UI thread), and for two-way bindings the source follows the target.</summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        /// <summary>Runs an update on the UI thread (set by the Android part).</summary>
        public static Action<Action> UiDispatcher { get; set; } = action => action();

        readonly MvxBindingDescription _description;
        readonly IMvxTargetBinding _target;
        readonly MvxSourcePath _source;
        readonly MvxBindingMode _mode;
        object _dataContext;
        bool _disposed;

        public MvxFullBinding(MvxBindingDescription description, IMvxTargetBinding target, object dataContext)
        {
            _description = description;
            _target = target;
            _mode = description.Mode == MvxBindingMode.Default ? target.DefaultMode : description.Mode;
            _source = new MvxSourcePath(description.SourcePath);
            // Source changes go through UiDispatcher, which by default runs the update at once on
            // whichever thread raised PropertyChanged. MvvmCross marshals these updates to the
            // main thread itself.
            _source.Changed += () => { if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWay) UiDispatcher(UpdateTarget); };
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                target.SubscribeToEvents();
                target.ValueChanged += (s, e) => UpdateSource(e.Value);
            }
            DataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                _source.Attach(value);
                if (_mode != MvxBindingMode.OneWayToSource) UpdateTarget();
            }
        }

        void UpdateTarget()
        {
            if (_disposed) return;
            if (!_source.TryGetValue(out var value))
            {
                if (_description.FallbackValue == null) return;
                value = _description.FallbackValue;
            }
            else if (_description.Converter != null)
                value = _description.Converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
            _target.SetValue(value);
        }

        void UpdateSource(object value)
        {
            if (_disposed) return;
            if (_description.Converter != null)
                value = _description.Converter.ConvertBack(value, _source.SourceType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
            _source.TrySetValue(value);
        }

        public void Dispose()
        {
            _disposed = true;
            _source.Dispose();
            _target.Dispose();
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        event EventHandler DataContextChanged;
        void RegisterBinding(object target, IMvxUpdateableBinding binding);
        /// <summary>Creates and registers the bindings of an MvxBind text on the target.</summary>
        void Bind(object target, string bindingText);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        readonly List<(object Target, IMvxUpdateableBinding Binding)> _bindings = new List<(object, IMvxUpdateableBinding)>();
        object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            if (dataContext != null) DataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var entry in _bindings.ToList()) entry.Binding.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding) => _bindings.Add((target, binding));

        public void Bind(object target, string bindingText)
        {
            foreach (var description in MvxBindingDescription.Parse(bindingText))
                RegisterBinding(target, CreateBinding(target, description, DataContext));
        }

        public static IMvxUpdateableBinding CreateBinding(object target, MvxBindingDescription description, object dataContext)
        {
            if (!Bindings.Target.Construction.MvxTargetBindingFactoryRegistry.Current.TryCreateBinding(target, description.TargetName, out var targetBinding))
                throw new InvalidOperationException("MvxBind: " + target.GetType().Name + " has no binding target " + description.TargetName);
            return new MvxFullBinding(description, targetBinding, dataContext);
        }

        public void ClearAllBindings()
        {
            foreach (var entry in _bindings) entry.Binding.Dispose();
            _bindings.Clear();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget owner)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(owner);
    }

    /// <summary>Bindings written in code; Apply() creates them on the owner's binding context.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget _owner;
        readonly List<IMvxFluentBindingDescription> _descriptions = new List<IMvxFluentBindingDescription>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) { _owner = owner; }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _descriptions.Add(description);
            return description;
        }

        public void Apply()
        {
            var context = _owner.BindingContext;
            foreach (var d in _descriptions)
            {
                // When For() was never called, the name comes from DefaultTargetName, which gives
                // "Text" for every view unless the platform part replaces it. MvvmCross picks a
                // default binding name per view type instead, such as Click for a button.
                d.Description.TargetName = d.Description.TargetName ?? Bindings.Target.Construction.MvxTargetBindingFactoryRegistry.DefaultTargetName(d.Target);
                context.RegisterBinding(d.Target, MvxBindingContext.CreateBinding(d.Target, d.Description, context.DataContext));
            }
            _descriptions.Clear();
        }
    }

    public interface IMvxFluentBindingDescription
    {
        object Target { get; }
        MvxBindingDescription Description { get; }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBindingDescription where TTarget : class
    {
        readonly TTarget _target;
        public MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
            Description = new MvxBindingDescription { SourcePath = "" };
        }

        public object Target => _target;
        public MvxBindingDescription Description { get; }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetName) { Description.TargetName = targetName; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> For<TProperty>(Expression<Func<TTarget, TProperty>> targetProperty) => For(PathOf(targetProperty.Body));
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath) { Description.SourcePath = sourcePath; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> To<TProperty>(Expression<Func<TSource, TProperty>> sourceProperty) => To(PathOf(sourceProperty.Body));
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        { Description.Converter = converter; Description.ConverterParameter = converterParameter; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
            => WithConversion(MvxValueConverterRegistry.Current.Find(converterName), converterParameter);
        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode) { Description.Mode = mode; return this; }
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);
        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource() => Mode(MvxBindingMode.OneWayToSource);

        static string PathOf(Expression body)
        {
            var parts = new List<string>();
            while (true)
            {
                if (body is UnaryExpression u && u.NodeType == ExpressionType.Convert) { body = u.Operand; continue; }
                if (body is MemberExpression m) { parts.Insert(0, m.Member.Name); body = m.Expression; continue; }
                if (body is MethodCallExpression call && call.Method.Name == "get_Item" && call.Arguments.Count == 1)
                {
                    var key = Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke();
                    parts.Insert(0, "[" + key + "]");
                    body = call.Object;
                    continue;
                }
                if (body is ParameterExpression || body == null) break;
                throw new ArgumentException("A binding path must be a chain of properties: " + body);
            }
            return string.Join(".", parts).Replace(".[", "[");
        }
    }
}
