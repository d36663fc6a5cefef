// Stand-in for MvvmCross (core): the File plugin over the real file system and the Location
// plugin's watcher, fed with positions by whoever plays the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Exceptions;

namespace MvvmCross.Plugin.File
{
    public interface IMvxFileStore
    {
        bool Exists(string path);
        bool FolderExists(string folderPath);
        string PathCombine(string items0, string items1);
        void EnsureFolderExists(string folderPath);
        void WriteFile(string path, IEnumerable<byte> contents);
        void DeleteFile(string path);
        void DeleteFolder(string folderPath, bool recursive);
    }

    /// <summary>
    /// File store on the real file system. Relative paths are taken under BasePath (on Android,
    /// the app's files folder); absolute paths are used as they are.
    /// </summary>
    public class MvxIoFileStore : IMvxFileStore
    {
        public MvxIoFileStore(string basePath)
        {
            BasePath = basePath ?? throw new ArgumentNullException(nameof(basePath));
        }

        public string BasePath { get; }

        protected virtual string FullPath(string path) => Path.Combine(BasePath, path);

        public bool Exists(string path) => System.IO.File.Exists(FullPath(path));

        public bool FolderExists(string folderPath) => Directory.Exists(FullPath(folderPath));

        public string PathCombine(string items0, string items1) => Path.Combine(items0, items1);

        public void EnsureFolderExists(string folderPath)
        {
            var fullPath = FullPath(folderPath);
            if (!Directory.Exists(fullPath)) Directory.CreateDirectory(fullPath);
        }

        /// <summary>Replaces the file with the bytes given.</summary>
        public void WriteFile(string path, IEnumerable<byte> contents)
        {
            var bytes = contents as byte[] ?? contents.ToArray();
            System.IO.File.WriteAllBytes(FullPath(path), bytes);
        }

        /// <summary>Deletes the file; a missing file is no error, a missing folder is.</summary>
        public void DeleteFile(string path) => System.IO.File.Delete(FullPath(path));

        public void DeleteFolder(string folderPath, bool recursive) => Directory.Delete(FullPath(folderPath), recursive);
    }
}

namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationAccuracy
    {
        Fine,
        Coarse
    }

    public class MvxLocationOptions
    {
        public MvxLocationAccuracy Accuracy { get; set; } = MvxLocationAccuracy.Fine;
    }

    public class MvxCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MvxGeoLocation
    {
        public MvxCoordinates Coordinates { get; set; } = new MvxCoordinates();
        public DateTimeOffset Timestamp { get; set; }
    }

    public enum MvxLocationErrorCode
    {
        ServiceUnavailable,
        PermissionDenied,
        PositionUnavailable,
        Timeout
    }

    public class MvxLocationError
    {
        public MvxLocationError(MvxLocationErrorCode code)
        {
            Code = code;
        }

        public MvxLocationErrorCode Code { get; }
    }

    public interface IMvxLocationWatcher
    {
        void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error);
        void Stop();
        bool Started { get; }
        /// <summary>The last fix delivered while started; null before the first.</summary>
        MvxGeoLocation CurrentLocation { get; }
        /// <summary>The last fix the device reported, started or not.</summary>
        MvxGeoLocation LastSeenLocation { get; }
    }

    /// <summary>
    /// A location watcher the device drives: the device calls OnLocation when it has a fix (and
    /// OnError when it has none). Fixes reach the success callback only while started, on the
    /// device's calling thread; the callback may Stop() the watcher.
    /// </summary>
    public class MvxLocationWatcher : IMvxLocationWatcher
    {
        private readonly object _gate = new object();
        private Action<MvxGeoLocation> _success;
        private Action<MvxLocationError> _error;

        public bool Started { get; private set; }
        public MvxLocationOptions Options { get; private set; }
        public MvxGeoLocation CurrentLocation { get; private set; }
        public MvxGeoLocation LastSeenLocation { get; private set; }

        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error)
        {
            lock (_gate)
            {
                if (Started) throw new MvxException("You cannot start the MvxLocation service more than once");
                Options = options ?? new MvxLocationOptions();
                _success = success ?? throw new ArgumentNullException(nameof(success));
                _error = error;
                Started = true;
            }
        }

        public void Stop()
        {
            lock (_gate)
            {
                Started = false;
                _success = null;
                _error = null;
            }
        }

        public void OnLocation(double latitude, double longitude)
            => OnLocation(new MvxGeoLocation
            {
                Coordinates = new MvxCoordinates { Latitude = latitude, Longitude = longitude },
                Timestamp = DateTimeOffset.Now
            });

        public void OnLocation(MvxGeoLocation location)
        {
            Action<MvxGeoLocation> success;
            lock (_gate)
            {
                LastSeenLocation = location;
                if (!Started) return;
                CurrentLocation = location;
                success = _success;
            }
            success?.Invoke(location);
        }

        public void OnError(MvxLocationErrorCode code)
        {
            Action<MvxLocationError> error;
            lock (_gate)
            {
                if (!Started) return;
                error = _error;
            }
            error?.Invoke(new MvxLocationError(code));
        }
    }
}
