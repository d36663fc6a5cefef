// Stand-in device: not part of the Android API. It is the plain device the app runs on here
// (no drawing): its data folder, its UI thread, the dialogs it holds open until its user
// answers them, the picture its camera is pointed at, and a record of what left the app.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.StandIn
{
    public static class Device
    {
        /// <summary>The one folder chosen by whoever starts the device.</summary>
        public static string DataFolder { get; set; }

        /// <summary>Files dir (the database lives here).</summary>
        public static string FilesDir => Directory.CreateDirectory(Path.Combine(DataFolder, "files")).FullName;

        /// <summary>External files dir (photos and PDFs).</summary>
        public static string ExternalFilesDir => Directory.CreateDirectory(Path.Combine(DataFolder, "external")).FullName;

        /// <summary>The JPEG the user points the camera at; null means the user cancels.</summary>
        public static string CameraPicture { get; set; }

        /// <summary>Dialogs open on the screen, oldest first, until answered.</summary>
        public static readonly List<DeviceDialog> Dialogs = new List<DeviceDialog>();

        /// <summary>What left the app: foreign intents, notifications, alarms, toasts.</summary>
        public static readonly List<object> LeftApp = new List<object>();

        /// <summary>Shows a dialog until its user answers it.</summary>
        public static void Show(DeviceDialog dialog) => Dialogs.Add(dialog);
    }

    /// <summary>A dialog held open on the device; Answer presses one of its buttons.</summary>
    public class DeviceDialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Buttons { get; } = new List<string>();
        public Action<string> OnAnswer { get; set; }

        public void Answer(string button)
        {
            Device.Dialogs.Remove(this);
            OnAnswer?.Invoke(button);
        }
    }
}
