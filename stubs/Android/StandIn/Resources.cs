// Stand-in device: not part of the Android API. The app's resources: ids from its Resource class
// (found through [assembly: ResourceDesigner]), files under Resources/, strings from Resources/values,
// and the view types layout tags name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;

namespace Android.StandIn
{
    public static partial class Device
    {
        static readonly Dictionary<int, (string Kind, string Name)> names = new Dictionary<int, (string, string)>();
        static readonly Dictionary<(string Kind, string Name), int> ids = new Dictionary<(string, string), int>();
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();
        static int nextId = 0x7f3f0000;

        /// <summary>The app's Resource class (named by its [assembly: ResourceDesigner(..., IsApplication = true)]).</summary>
        public static Type ResourceClass { get; private set; }

        static void LoadResources(Assembly app)
        {
            lock (names)
            {
                names.Clear(); ids.Clear(); strings.Clear();
                var designer = app.GetCustomAttribute<ResourceDesignerAttribute>()
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetCustomAttribute<ResourceDesignerAttribute>()).FirstOrDefault(d => d?.IsApplication == true);
                ResourceClass = designer == null ? null : app.GetType(designer.FullName)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(designer.FullName)).FirstOrDefault(t => t != null);
                if (ResourceClass == null) Console.Error.WriteLine("device: the app names no Resource class ([assembly: ResourceDesigner]); no resource ids");
                foreach (var nested in ResourceClass?.GetNestedTypes() ?? new Type[0])
                {
                    if (nested.Name == "Styleable") continue;
                    var kind = nested.Name switch { "Attribute" => "attr", "Dimension" => "dimen", "Boolean" => "bool", _ => nested.Name.ToLowerInvariant() };
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var value = (int)f.GetValue(null);
                        names[value] = (kind, f.Name);
                        ids[(kind, f.Name)] = value;
                    }
                }
                var values = Path.Combine(AppFolder, "Resources", "values");
                if (Directory.Exists(values))
                    foreach (var file in Directory.GetFiles(values, "*.xml"))
                        foreach (var s in XDocument.Load(file).Root.Elements("string"))
                            strings[(string)s.Attribute("name")] = s.Value.Replace("\\'", "'").Replace("\\n", "\n");
            }
        }

        /// <summary>The id of a resource (kind "id", "layout", "menu", "drawable", "string"...). Unknown: 0,
        /// except that ids named in layouts ("@+id/x", create) and layout/menu/xml files present get a new id.</summary>
        public static int ResourceId(string kind, string name, bool create = false)
        {
            lock (names)
            {
                if (ids.TryGetValue((kind, name), out var id)) return id;
                if (!create && FileFor(kind, name) == null) return 0;
                id = nextId++;
                ids[(kind, name)] = id;
                names[id] = (kind, name);
                return id;
            }
        }

        /// <summary>The kind and name of a resource id, or null.</summary>
        public static (string Kind, string Name)? ResourceName(int id)
        {
            lock (names) return names.TryGetValue(id, out var n) ? n : ((string, string)?)null;
        }

        /// <summary>The file of a layout/menu/xml resource, e.g. Resources/layout/&lt;name&gt;.xml (name matched ignoring case).</summary>
        public static string ResourceFile(string kind, int id)
        {
            var n = ResourceName(id);
            if (n == null || n.Value.Kind != kind) throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + kind);
            return FileFor(kind, n.Value.Name) ?? throw new Resources.NotFoundException("File res/" + kind + "/" + n.Value.Name + ".xml from resource ID #0x" + id.ToString("x") + " not found");
        }

        static string FileFor(string kind, string name)
        {
            if (AppFolder == null || kind == null) return null;
            var dir = Path.Combine(AppFolder, "Resources", kind);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
        }

        /// <summary>A string of Resources/values, or null.</summary>
        public static string StringResource(string name) { lock (names) return strings.TryGetValue(name, out var s) ? s : null; }

        /// <summary>"@string/x" gives that string; other text is kept as written.</summary>
        public static string ResolveText(string text)
        {
            if (text != null && text.StartsWith("@string/")) return StringResource(text.Substring(8)) ?? text;
            if (text != null && text.StartsWith("@android:string/")) return text.Substring(16) switch { "ok" => "OK", "cancel" => "Cancel", "yes" => "Yes", "no" => "No", var x => x };
            return text;
        }

        /// <summary>The attribute at index i of a styleable: through the Styleable's "Name_attr" index constants,
        /// else through the attribute id's name.</summary>
        internal static string StyleableAttributeName(int[] attrs, int index)
        {
            var styleable = ResourceClass?.GetNestedType("Styleable");
            var field = styleable?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(int[]) && ((int[])f.GetValue(null)).SequenceEqual(attrs));
            if (field != null)
            {
                var prefix = field.Name + "_";
                var idx = styleable.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => f.FieldType == typeof(int) && f.Name.StartsWith(prefix) && (int)f.GetValue(null) == index);
                if (idx != null) return idx.Name.Substring(prefix.Length);
            }
            return index < attrs.Length && ResourceName(attrs[index]) is { Kind: "attr" } n ? n.Name : null;
        }

        /// <summary>The view type a layout tag names: an Android widget name, a full type name, a [Register]
        /// name or a C# type name (last part of a dotted name), in any loaded assembly; null when none.</summary>
        public static Type ViewType(string tag)
        {
            lock (viewTypes)
            {
                if (viewTypes.TryGetValue(tag, out var found)) return found;
                var own = typeof(View).Assembly;
                var views = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Loadable).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                var last = tag.Substring(tag.LastIndexOf('.') + 1);
                found = (tag.Contains('.') ? null : own.GetType("Android.Widget." + tag) ?? own.GetType("Android.Views." + tag))
                    ?? views.FirstOrDefault(t => t.FullName == tag)
                    ?? views.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false) is { } r && string.Equals(r.Name.Replace('/', '.'), tag, StringComparison.OrdinalIgnoreCase))
                    ?? views.FirstOrDefault(t => t.Name == last)
                    ?? views.FirstOrDefault(t => string.Equals(t.Name, last, StringComparison.OrdinalIgnoreCase));
                if (found != null && !typeof(View).IsAssignableFrom(found)) found = null;
                if (found != null) viewTypes[tag] = found;
                return found;
            }
        }

        static IEnumerable<Type> Loadable(Assembly a)
        {
            if (a.IsDynamic) return new Type[0];
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
