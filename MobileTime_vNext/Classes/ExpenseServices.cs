using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MobileTime_vNext.Classes;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace MobileTime_vNext
{
    /// <summary>
    /// The device's camera and photo gallery; null when the user cancels.
    /// </summary>
    public interface IMediaPickerService
    {
        Task<PickPhotoResult[]> TakePhotoAsync();
        Task<PickPhotoResult[]> PickPhotoAsync();
    }

    /// <summary>
    /// A photo taken or picked: its file, read through GetStream.
    /// </summary>
    public class PickPhotoResult
    {
        readonly MediaFile file;

        public PickPhotoResult(MediaFile file) { this.file = file; }

        public string FileName => file.Path;

        public Stream GetStream() => file.GetStream();
    }

    public class MediaPickerService : IMediaPickerService
    {
        public async Task<PickPhotoResult[]> TakePhotoAsync()
        {
            await CrossMedia.Current.Initialize();
            return Result(await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.Medium, CompressionQuality = 80 }));
        }

        public async Task<PickPhotoResult[]> PickPhotoAsync() => Result(await CrossMedia.Current.PickPhotoAsync());

        static PickPhotoResult[] Result(MediaFile file) => file == null ? null : new[] { new PickPhotoResult(file) };
    }

    public static class ImageOrientatation
    {
        /// <summary>
        /// The photo's bytes. Turning them upright needs an image library the app doesn't have, so
        /// they are kept as the camera wrote them.
        /// </summary>
        public static byte[] FixUIImageOrientation(Stream stream, bool dispose)
        {
            var data = Utility.ReadAllStreamBytes(stream);
            if (dispose)
                stream.Dispose();
            return data;
        }
    }

    /// <summary>
    /// The device: its kind, and telling the user something.
    /// </summary>
    public interface ISystemHelper
    {
        TargetIdiom GetTargetDeviceIdiom();
        Task Speak(string text);
    }

    public class SystemHelper : ISystemHelper
    {
        public TargetIdiom GetTargetDeviceIdiom() => Device.Idiom;

        public Task Speak(string text) => Application.Current.MainPage.DisplayAlert(App.APPNAME, text, "OK");
    }

    /// <summary>
    /// The response to the current task: who works it (apEmplid, the employee's id for payables).
    /// </summary>
    public interface IObtainTask
    {
        Task<TaskItemResponse> GetTaskItemResponse(int taskId);
    }

    public class TaskItemResponse
    {
        public int TaskID { get; set; }
        public string apEmplid { get; set; }
    }

    /// <summary>
    /// The task is the signed-in user's, so the employee is that user, from the API's Users resource.
    /// </summary>
    public class ObtainTask : IObtainTask
    {
        public async Task<TaskItemResponse> GetTaskItemResponse(int taskId)
        {
            var api = ClientLibrary.Current.User.UserEnvironment.APISettings;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", App.AuthToken);
                var reply = await client.GetAsync(api.Link + "/" + api.ApiVersion + "/Users");
                reply.EnsureSuccessStatusCode();
                var response = JsonConvert.DeserializeObject<TaskItemResponse>(await reply.Content.ReadAsStringAsync());
                response.TaskID = taskId;
                return response;
            }
        }
    }

    /// <summary>
    /// Files kept in the app's data folder.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Saves the image under the name and returns its path; null when there is no image.
        /// </summary>
        Task<string> SaveImage(string fileName, byte[] data);
    }

    public class AppFileSystem : IFileSystem
    {
        public Task<string> SaveImage(string fileName, byte[] data)
        {
            if (data == null)
                return Task.FromResult<string>(null);
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Receipts");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, data);
            return Task.FromResult(path);
        }
    }
}
