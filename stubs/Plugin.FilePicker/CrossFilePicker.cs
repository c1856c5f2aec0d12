// Stand-in for Xamarin.Plugin.FilePicker, as InfosUserViewModel uses it:
// CrossFilePicker.Current.PickFile(types) "picks" StandInSettings.GalleryFile from the gallery,
// or gives null (cancelled) when none is set.
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class StandInSettings
    {
        public static string GalleryFile { get; set; }
    }

    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new Galerie();

        class Galerie : IFilePicker
        {
            /// <summary>
            /// allowedTypes is ignored here, unlike the real plugin, which passes the types to the
            /// platform picker to filter what can be chosen.
            /// </summary>
            public Task<FileData> PickFile(string[] allowedTypes = null) =>
                Task.FromResult(string.IsNullOrEmpty(StandInSettings.GalleryFile) ? null
                    : new FileData { FilePath = Path.GetFullPath(StandInSettings.GalleryFile), FileName = Path.GetFileName(StandInSettings.GalleryFile) });
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }

    public class FileData
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }
}
