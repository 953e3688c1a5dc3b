// Stands in for the Xam.Plugin.Media package (namespaces Plugin.Media and
// Plugin.Media.Abstractions): only the members the app calls.
// The camera's and the gallery's photo is the file MOBILETIME_PHOTO names; none means the user
// cancelled (null). A test may set CrossMedia.DevicePhoto.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class MediaFile
    {
        readonly string path;

        public MediaFile(string path) { this.path = path; }

        public string Path => path;

        public Stream GetStream() => File.OpenRead(path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsTakePhotoSupported { get; }
        bool IsCameraAvailable { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static string devicePhoto;

        public static IMedia Current { get; } = new DeviceMedia();

        /// <summary>Path of the photo the camera takes / the user picks: set by a test, else MOBILETIME_PHOTO; none = cancelled.</summary>
        public static string DevicePhoto
        {
            get => devicePhoto ?? Environment.GetEnvironmentVariable("MOBILETIME_PHOTO");
            set => devicePhoto = value;
        }

        class DeviceMedia : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);
            public bool IsTakePhotoSupported => true;
            public bool IsCameraAvailable => true;
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync();

            public Task<MediaFile> PickPhotoAsync()
            {
                var path = DevicePhoto;
                return Task.FromResult(string.IsNullOrEmpty(path) ? null : new MediaFile(path));
            }
        }
    }
}
