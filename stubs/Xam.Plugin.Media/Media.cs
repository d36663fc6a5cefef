// Stand-in for the Xam.Plugin.Media package: the camera of the stand-in device. A shot copies
// the picture its user points the camera at (Android.StandIn.Device.CameraPicture) to
// <external files dir>/Pictures/<options.Directory>/<options.Name>, as the real plugin saves a
// taken photo; no picture set means the user cancelled, and the result is null.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
    }

    public sealed class MediaFile : IDisposable
    {
        private readonly Func<Stream> _streamGetter;
        private bool _disposed;

        public MediaFile(string path, Func<Stream> streamGetter, string albumPath = null)
        {
            Path = path;
            AlbumPath = albumPath;
            _streamGetter = streamGetter;
        }

        public string Path { get; }
        public string AlbumPath { get; }

        /// <summary>A new stream over the photo on each call.</summary>
        public Stream GetStream()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(MediaFile));
            return _streamGetter();
        }

        public void Dispose() => _disposed = true;
    }

    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(params string[] permissions)
            : base(string.Join(", ", permissions) + " permission(s) are required.")
        {
            Permissions = permissions;
        }

        public string[] Permissions { get; }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceCamera();
    }

    public class DeviceCamera : IMedia
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
        {
            var picture = Android.StandIn.Device.CameraPicture;
            if (string.IsNullOrEmpty(picture)) return Task.FromResult<MediaFile>(null);

            var folder = Path.Combine(Android.StandIn.Device.ExternalFilesDir, "Pictures", options?.Directory ?? "");
            Directory.CreateDirectory(folder);
            var name = string.IsNullOrEmpty(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg" : options.Name;
            var path = UniquePath(folder, name);
            File.Copy(picture, path);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }

        /// <summary>Like the real plugin: an existing name gets _1, _2, ... before its extension.</summary>
        private static string UniquePath(string folder, string name)
        {
            var stem = Path.GetFileNameWithoutExtension(name);
            var ext = Path.GetExtension(name);
            var path = Path.Combine(folder, name);
            for (int i = 1; File.Exists(path); i++) path = Path.Combine(folder, stem + "_" + i + ext);
            return path;
        }
    }
}
