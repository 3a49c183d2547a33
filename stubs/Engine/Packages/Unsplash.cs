// Stand-in for the photo package (UnsplashExplorerForUnity): a photo's record and its download, a
// real HTTP GET of the image address of the chosen size.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace UnsplashExplorerForUnity
{
    public enum UnsplashPhotoSize { Raw, Full, Regular, Small, Thumb }

    [Serializable]
    public class UnsplashPhotoUrls
    {
        public string raw, full, regular, small, thumb;
    }

    [Serializable]
    public class UnsplashPhoto
    {
        public string id;
        public UnsplashPhotoUrls urls;
    }

    public class UnsplashDownloader
    {
        static readonly HttpClient client = new HttpClient();

        public async Task<Texture2D> DownloadPhotoAsync(UnsplashPhoto photo, IProgress<float> progress, UnsplashPhotoSize size)
        {
            string url = size switch
            {
                UnsplashPhotoSize.Raw => photo.urls.raw,
                UnsplashPhotoSize.Full => photo.urls.full,
                UnsplashPhotoSize.Regular => photo.urls.regular,
                UnsplashPhotoSize.Small => photo.urls.small,
                _ => photo.urls.thumb,
            };
            byte[] bytes = await client.GetByteArrayAsync(url).ConfigureAwait(false);
            progress?.Report(1f);
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }
    }

    public static class TaskExtensions
    {
        /// <summary>Logs the task's exception, if it ends with one.</summary>
        public static Task LogExceptions(this Task task)
        {
            task.ContinueWith(t => Debug.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }
    }
}
