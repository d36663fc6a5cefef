// Stand-in for the AndroidX packages (AppCompat, Core, RecyclerView, Lifecycle): only what the app and
// the MvvmCross stand-in use, on the stand-in device.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// Empty in this stub: it is just Activity, while AppCompat's class adds its own action bar and
    /// theme handling.
    /// </summary>
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
        /// <summary>
        /// Always false in this stub, whereas Android returns true once the user has denied the
        /// permission without choosing not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    /// <summary>Content uris for files, by the provider the manifest declares: the authority must be the
    /// manifest's, and when the provider names its paths file (Resources/xml), the file must lie under one of them.</summary>
    public class FileProvider : ContentProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Device.Providers.TryGetValue(authority ?? "", out var pathsFile))
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var full = file.AbsolutePath;
            var roots = new System.Collections.Generic.List<(string Name, string Dir)>();
            if (pathsFile != null && File.Exists(pathsFile))
            {
                foreach (var e in System.Xml.Linq.XDocument.Load(pathsFile).Root.Elements())
                {
                    var baseDir = e.Name.LocalName switch
                    {
                        "files-path" => Device.FilesDir,
                        "external-files-path" => Device.ExternalFilesDir,
                        "cache-path" => context.CacheDir.AbsolutePath,
                        "external-path" => Device.DataFolder,
                        "root-path" => "/",
                        _ => null,
                    };
                    if (baseDir != null) roots.Add(((string)e.Attribute("name"), Path.GetFullPath(Path.Combine(baseDir, (string)e.Attribute("path") ?? "."))));
                }
            }
            else roots.Add(("root", Path.GetFullPath(Device.DataFolder)));
            var root = roots.Where(r => full.StartsWith(r.Dir.TrimEnd('/') + "/")).OrderByDescending(r => r.Dir.Length).FirstOrDefault();
            if (root.Dir == null) throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + full);
            var rel = full.Substring(root.Dir.TrimEnd('/').Length + 1);
            return Android.Net.Uri.Parse("content://" + authority + "/" + Encode(root.Name) + "/" + string.Join("/", rel.Split('/').Select(Encode)));
        }

        /// <summary>As android.net.Uri.encode: letters, digits and _-!.~'()* stay.</summary>
        static string Encode(string s) => string.Concat(System.Text.Encoding.UTF8.GetBytes(s).Select(b =>
            char.IsAsciiLetterOrDigit((char)b) || "_-!.~'()*".IndexOf((char)b) >= 0 ? ((char)b).ToString() : "%" + b.ToString("X2")));
    }
}

namespace Android.Content
{
    public abstract class ContentProvider : Java.Lang.Object { }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>Only the base of MvvmCross's MvxRecyclerView: a view group (its adapter is MvvmCross's).</summary>
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
