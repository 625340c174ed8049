// Stand-in for the Xamarin.Essentials package (its netstandard build throws; on a phone its
// Android build does this work): SecureStorage, FileSystem and the media picker the app calls.
// Secure storage really stores, in a file in the app's data folder; the camera and gallery are
// device parts: here nothing is there to capture and nothing gets picked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Text values by key, kept in a file so they survive a restart.</summary>
    public static class SecureStorage
    {
        static readonly string path = Path.Combine(FileSystem.AppDataDirectory, "securestorage.txt");
        static readonly object gate = new object();
        static Dictionary<string, string> values;

        /// <summary>The stored value, or null when the key is not stored.</summary>
        public static Task<string> GetAsync(string key)
        {
            lock (gate)
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                Load()[key] = value;
                Save();
            }
            return Task.CompletedTask;
        }

        /// <summary>Removes the key; false when it was not stored.</summary>
        public static bool Remove(string key)
        {
            lock (gate)
            {
                if (!Load().Remove(key))
                    return false;
                Save();
                return true;
            }
        }

        public static void RemoveAll()
        {
            lock (gate)
            {
                Load().Clear();
                Save();
            }
        }

        // One "key value" line per entry, both parts in Base64 so any text fits.
        static Dictionary<string, string> Load()
        {
            if (values != null)
                return values;
            values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split(' ');
                    if (parts.Length == 2)
                        values[Decode(parts[0])] = Decode(parts[1]);
                }
            }
            return values;
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(Encode(pair.Key) + " " + Encode(pair.Value));
            // Written beside the store, then moved over it, so a crash never leaves half a file.
            var temp = path + ".tmp";
            File.WriteAllLines(temp, lines);
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
        }

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }

    public static class FileSystem
    {
        /// <summary>The app's cache folder ("cache" in its data folder), created when first asked for.</summary>
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;

        // The app's data folder. On .NET for Linux, Personal is ~/Documents and reads as "" until
        // it exists, so it is created here.
        internal static string AppDataDirectory =>
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
    }

    /// <summary>A file on the device.</summary>
    public class FileBase
    {
        readonly string fullPath;

        public FileBase(string fullPath) => this.fullPath = fullPath;

        public string FileName => Path.GetFileName(fullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(fullPath));
    }

    /// <summary>A file the user picked or captured.</summary>
    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class MediaPickerOptions
    {
    }

    /// <summary>
    /// The camera and the gallery. This device has no camera: a capture ends with null, as when
    /// the user cancels. The gallery is the Pictures folder of HOME: the user picks its newest
    /// file, or cancels (null) when it is empty.
    /// </summary>
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => false;

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

        public static Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var gallery = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Pictures"));
            var newest = gallery.Exists ? gallery.GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
            return Task.FromResult(newest == null ? null : new FileResult(newest.FullName));
        }

        public static Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
    }
}
