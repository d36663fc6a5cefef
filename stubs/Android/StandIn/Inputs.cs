// Stand-in device: not part of the Android API. What the device's user does (one input each, on the
// UI thread, then the device waits until the app is idle) and what the user sees (Screen).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
    public static partial class Device
    {
        /// <summary>Types the text into the text field with that id (focus, then Text set: TextChanged and AfterTextChanged are raised).</summary>
        public static void Type(string idName, string text) => Run(() =>
        {
            if (!(ShownView(idName) is EditText field)) throw new DeviceInputException(idName + " is not a text field");
            field.RequestFocus();
            KeyboardShown = true;
            field.Text = text;
        });

        /// <summary>Taps the view with that id (given a row, the one inside row `row`, from 0, of the list that
        /// holds it): PerformClick (its Click event and click listener); a view that takes no click passes it
        /// up, as a touch does: to the row of a list (item click) or a clickable parent.</summary>
        public static void Tap(string idName, int? row = null) => Run(() =>
        {
            var view = ShownView(idName);
            if (row != null)
            {
                var list = view.Parent as View;
                while (list != null && !(list is AdapterView)) list = list.Parent as View;
                view = (list as AdapterView)?.GetChildAt(row.Value)?.FindViewById(view.Id)
                    ?? throw new DeviceInputException("no " + idName + " in row " + row + " of a list");
            }
            for (View child = null; view != null; child = view, view = view.Parent as View)
            {
                if (child != null && view is AdapterView list)
                {
                    var at = list.IndexOfChild(child);
                    if (list.PerformItemClick(child, at, list.GetItemIdAtPosition(at))) return;
                }
                else if (view.PerformClick() | view.Clickable || view is EditText) { if (view is EditText) view.RequestFocus(); return; }
            }
            Console.Error.WriteLine("device: nothing took the tap on " + idName);
        });

        /// <summary>Taps item `position` (from 0) of the list view with that id (its item-click listener / ItemClick).</summary>
        public static void Item(string idName, int position) => Run(() =>
        {
            if (!ShownView(idName).PerformItemClickAt(position)) throw new DeviceInputException("nothing took the click on item " + position + " of " + idName);
        });

        /// <summary>Picks the menu item with that id: in the open popup menu, else the activity's options menu (OnOptionsItemSelected).</summary>
        public static void Menu(string itemIdName) => Run(() =>
        {
            var popup = OpenDialogs().LastOrDefault(d => d.Kind == "menu");
            if (popup != null)
            {
                if (!popup.Items.Contains(itemIdName)) throw new DeviceInputException("the open menu has no item " + itemIdName + " (it has " + string.Join(", ", popup.Items) + ")");
                popup.OnItem(itemIdName);
                return;
            }
            var top = Top();
            var id = ResourceId("id", itemIdName);
            if (id == 0) throw new DeviceInputException("no menu item id " + itemIdName + " in the app's resources");
            top.OnOptionsItemSelected(new MenuItem(id, itemIdName, itemIdName));
        });

        /// <summary>Presses the button with that text (ignoring case) on the newest open dialog that has one.</summary>
        public static void Answer(string buttonText) => Run(() =>
        {
            foreach (var d in OpenDialogs().AsEnumerable().Reverse())
            {
                var b = d.Buttons.FirstOrDefault(x => string.Equals(x, buttonText, StringComparison.OrdinalIgnoreCase));
                if (b != null) { d.Answer(b); return; }
            }
            throw new DeviceInputException(OpenDialogs().Count == 0 ? "no dialog is open" : "no open dialog has a button \"" + buttonText + "\"");
        });

        /// <summary>Picks the date in the open date picker (and presses its OK).</summary>
        public static void Date(DateTime date) => Run(() =>
        {
            var d = OpenDialogs().LastOrDefault(x => x.OnDate != null) ?? throw new DeviceInputException("no date picker is open");
            d.OnDate(date);
        });

        /// <summary>Points the camera at a JPEG (null: the user will cancel).</summary>
        public static void Camera(string jpegPath)
        {
            if (jpegPath != null && !File.Exists(jpegPath)) throw new DeviceInputException("no picture at " + jpegPath);
            CameraPicture = jpegPath == null ? null : Path.GetFullPath(jpegPath);
        }

        /// <summary>A GPS fix: kept as the last location and raised as LocationChanged on the UI thread.</summary>
        public static void Gps(double latitude, double longitude)
        {
            LastLocation = (latitude, longitude, DateTime.Now);
            Run(() => LocationChanged?.Invoke(latitude, longitude));
        }

        /// <summary>Fires every alarm set (sends its PendingIntent: a broadcast reaches its receiver class).</summary>
        public static void Alarm() => Run(() =>
        {
            List<ScheduledAlarm> due;
            lock (Alarms) { due = Alarms.ToList(); Alarms.Clear(); }
            if (due.Count == 0) throw new DeviceInputException("no alarm is set");
            foreach (var a in due) { a.Fired = true; a.Operation.Send(); }
        });

        /// <summary>The back key: closes the newest dialog (when it can be cancelled), else returns from another
        /// app (OnActivityResult when it was started for a result), else the top activity's OnBackPressed.</summary>
        public static void Back() => Run(() =>
        {
            var dialog = OpenDialogs().LastOrDefault();
            if (dialog != null)
            {
                if (!dialog.Cancelable) throw new DeviceInputException("the dialog " + dialog + " can't be cancelled: answer it");
                lock (Dialogs) Dialogs.Remove(dialog);
                dialog.OnCancel?.Invoke();
                return;
            }
            if (foreign.Count > 0) { ReturnFromForeign(); return; }
            Top().OnBackPressed();
        });

        static List<DeviceDialog> OpenDialogs() { lock (Dialogs) return Dialogs.ToList(); }

        static Android.App.Activity Top()
        {
            if (foreign.Count > 0) throw new DeviceInputException("another app is in front (" + foreign.Last().Intent + "): back first");
            return stack.LastOrDefault() ?? throw new DeviceInputException("the app is not running");
        }

        /// <summary>The shown, enabled view with that id on the top activity; no dialog may be open.</summary>
        static View ShownView(string idName)
        {
            var top = Top();
            if (OpenDialogs().Count > 0) throw new DeviceInputException("a dialog is open (" + OpenDialogs().Last() + "): answer it or go back first");
            var id = ResourceId("id", idName);
            if (id == 0) throw new DeviceInputException("no view id " + idName + " in the app's resources");
            var view = top.ContentView?.FindViewById(id) ?? throw new DeviceInputException("no view " + idName + " on " + top);
            if (!view.IsShown) throw new DeviceInputException(idName + " is not shown (" + view.Visibility + ")");
            if (!view.Enabled) throw new DeviceInputException(idName + " is disabled");
            return view;
        }

        /// <summary>What the user sees: the top activity, its shown views (ids, texts, states; list items
        /// numbered), its view model's values, open dialogs, what left the app, and crashes.</summary>
        public static string Screen() => Invoke(() =>
        {
            var sb = new StringBuilder();
            var top = stack.LastOrDefault();
            if (top == null) sb.AppendLine("(no activity: the app is not running)");
            else
            {
                sb.AppendLine("== " + top.GetType().Name + (top.Title != null ? " \"" + top.Title + "\"" : "") + "    [" + string.Join(" > ", stack.Select(a => a.GetType().Name)) + "]");
                if (top.ContentView != null) Render(sb, top.ContentView, 1);
                var vm = ViewModelOf(top);
                if (vm != null)
                {
                    sb.AppendLine("  view model " + vm.GetType().Name + ":");
                    foreach (var line in Values(vm)) sb.AppendLine("    " + line);
                }
            }
            foreach (var f in foreign) sb.AppendLine("(in another app: " + f.Intent + "; back returns)");
            foreach (var d in OpenDialogs()) sb.AppendLine("dialog " + d);
            List<object> left; lock (LeftApp) left = LeftApp.ToList();
            if (left.Count > 0) sb.AppendLine("left the app:");
            for (int i = 0; i < left.Count; i++) sb.AppendLine("  " + (i + 1) + ". " + left[i]);
            lock (Errors) foreach (var e in Errors) sb.AppendLine("CRASH: " + e.GetType().FullName + ": " + e.Message);
            return sb.ToString();
        });

        static void Render(StringBuilder sb, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var idName = view.Id != View.NoId && ResourceName(view.Id) is { } n ? n.Name : null;
            var text = view as TextView;
            var shows = idName != null || !string.IsNullOrEmpty(text?.Text) || view.ScreenState != null || view is AdapterView;
            if (shows)
            {
                var line = new StringBuilder(new string(' ', depth * 2) + view.GetType().Name);
                if (idName != null) line.Append(" #" + idName);
                if (text != null) line.Append(" \"" + text.Text.Replace("\n", "\\n") + "\"");
                if (text != null && text.Text == "" && text.Hint != null) line.Append(" (hint \"" + text.Hint + "\")");
                if (!string.IsNullOrEmpty(text?.Error)) line.Append(" (error \"" + text.Error + "\")");
                if (!view.Enabled) line.Append(" [disabled]");
                if (view.ScreenState != null) line.Append(" " + view.ScreenState);
                if (view is AdapterView list) line.Append(" (" + list.Count + " items)");
                sb.AppendLine(line.ToString());
            }
            if (!(view is ViewGroup g)) return;
            var numbered = view is AdapterView || view is AndroidX.RecyclerView.Widget.RecyclerView || view.Attributes?.GetAttributeValue(null, "MvxItemTemplate") != null;
            for (int i = 0; i < g.ChildCount; i++)
            {
                if (numbered) sb.AppendLine(new string(' ', (depth + 1) * 2) + "[" + i + "]");
                Render(sb, g.GetChildAt(i), shows || numbered ? depth + (numbered ? 2 : 1) : depth);
            }
        }

        /// <summary>The activity's ViewModel property (the most derived one that reads), if it has one.</summary>
        static object ViewModelOf(object activity)
        {
            for (var t = activity.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p == null || p.GetIndexParameters().Length > 0) continue;
                try { return p.GetValue(activity); } catch (Exception) { }
            }
            return null;
        }

        /// <summary>Public values of the view model: texts, numbers, flags, dates; lists as their count.</summary>
        static IEnumerable<string> Values(object vm)
        {
            foreach (var p in vm.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || p.DeclaringType.Namespace?.StartsWith("MvvmCross") == true) continue;
                var t = p.PropertyType;
                var simple = t == typeof(string) || t.IsPrimitive || t.IsEnum || t == typeof(DateTime) || t == typeof(decimal) || Nullable.GetUnderlyingType(t) != null;
                var list = !simple && typeof(IEnumerable).IsAssignableFrom(t);
                if (!simple && !list) continue;
                object v;
                try { v = p.GetValue(vm); } catch (Exception) { continue; }
                var shown = v == null ? "null" : v is string s ? "\"" + (s.Length > 80 ? s.Substring(0, 77) + "..." : s).Replace("\n", "\\n") + "\""
                    : list ? "[" + ((IEnumerable)v).Cast<object>().Count() + " items]" : v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm") : v.ToString();
                yield return p.Name + " = " + shown;
            }
        }
    }
}
