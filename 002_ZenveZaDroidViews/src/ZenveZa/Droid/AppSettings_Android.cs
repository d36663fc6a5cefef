using System.IO;
using Android.App;

namespace ZenveZa.Droid
{
    /// <summary>
    /// Where the app keeps its data on the device: the database in the app's files dir, the photos
    /// and report PDFs in a folder of its external files dir.
    /// </summary>
    public static class AppSettings_Android
    {
        /// <summary>
        /// Name of the photo folder under the external files dir; each order gets a sub folder
        /// named after its order id.
        /// </summary>
        public const string PhotoFolderName = "Photos";

        /// <summary>
        /// Full path of the database file (AppSettings.DatabseName()) in the app's files dir.
        /// </summary>
        public static string DatabasePath()
        {
            var filesDir = Application.Context.FilesDir.AbsolutePath;
            return Path.Combine(filesDir, AppSettings.DatabseName());
        }

        /// <summary>
        /// The shared connection to the database at DatabasePath().
        /// </summary>
        public static SACDBConnection CreateDatabaseConnection()
        {
            return new SACDBConnection(DatabasePath());
        }

        /// <summary>
        /// The photo folder under the device's external files dir, created when missing.
        /// </summary>
        public static string GetApplicationSDCardFolderPath()
        {
            var externalDir = Application.Context.GetExternalFilesDir(null).AbsolutePath;
            var folder = Path.Combine(externalDir, PhotoFolderName);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
