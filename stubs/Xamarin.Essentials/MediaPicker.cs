// Stand-in for Xamarin.Essentials MediaPicker, FileResult and FileSystem, as InfosUserViewModel
// uses them: the camera "takes" StandInSettings.CameraFile (null when unset: cancelled), and the
// photo is copied into FileSystem.CacheDirectory, a folder under the data folder.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() =>
            Task.FromResult(string.IsNullOrEmpty(StandInSettings.CameraFile) ? null : new FileResult(StandInSettings.CameraFile));
    }

    public class FileResult
    {
        readonly string chemin;

        public FileResult(string fullPath) => chemin = fullPath;

        public string FileName => Path.GetFileName(chemin);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(chemin));
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(StandInSettings.DataDirectory, "cache")).FullName;
    }
}
