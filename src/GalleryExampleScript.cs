/*
 * Fetches photo data as JSON from the photo service with a plain GET and passes the text to a
 * callback. A failed request is only logged, and its callback never runs. Random photos become
 * clickable thumbnails under viewportContent, each downloading its small image in the background.
 * A click stores that photo's id and shows its image in the preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnsplashExplorerForUnity;

/// <summary>
/// The photo picker: loads random photos from the photo service (address in PlayerPrefs
/// "photoUrl"), shows their thumbnails, and keeps the chosen one's id. Also fetches a photo by id
/// for the lobby's widgets.
/// </summary>
public class GalleryExampleScript : MonoBehaviour
{
    public static List<BrainstormAndimageID> brainstormAndImageID = new List<BrainstormAndimageID>();
    public static int brainstormNumber;

    public string actualPhotoID = string.Empty;
    public int photoCount = 10;
    public Transform viewportContent;
    public GameObject photoPrefab;
    public GameObject preview;
    public RawImage previewImage;

    /// <summary>
    /// Falls back to the built-in service address when PlayerPrefs holds no "photoUrl".
    /// </summary>
    private static string PhotoUrl => PlayerPrefs.GetString("photoUrl", "https://api.unsplash.com");

    public static void LoadPhotoById(string id, Action<UnsplashPhoto> callback)
    {
        // Being static, this has no component of its own, so the request coroutine runs on
        // ApiManager.Instance. The answer is read as one photo object.
        ApiManager.Instance.StartCoroutine(GetPhotos(PhotoUrl + "/photos/" + id, json => callback(JsonUtility.FromJson<UnsplashPhoto>(json))));
    }

    public static void OnPhotoLoaded(UnsplashPhoto photo)
    {
        LobbyManager.DownloadUnsplashPhoto(photo);
    }

    public void LoadRandomsPhoto()
    {
        StartCoroutine(GetPhotos(PhotoUrl + "/photos/random?count=" + photoCount, json =>
        {
            // The random endpoint answers with a top-level array, which JsonHelper wraps so
            // JsonUtility can read it.
            foreach (UnsplashPhoto photo in JsonHelper.FromJson<UnsplashPhoto>(json))
            {
                AddThumbnail(photo);
            }
        }));
    }

    private static IEnumerator GetPhotos(string url, Action<string> callback)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {
                callback(www.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Photo request failed: " + www.error);
            }
        }
    }

    private void AddThumbnail(UnsplashPhoto photo)
    {
        GameObject thumbnail = Instantiate(photoPrefab, viewportContent);
        thumbnail.name = photo.id;
        thumbnail.SetActive(true);
        RawImage image = thumbnail.GetComponent<RawImage>();
        // The continuation runs on the synchronization context captured here, so the texture is
        // set on Unity's thread. The image check skips thumbnails destroyed before their download
        // ends.
        new UnsplashDownloader().DownloadPhotoAsync(photo, new Progress<float>(), UnsplashPhotoSize.Thumb)
            .ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully && image)
                {
                    image.texture = t.Result;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()).LogExceptions();
        // Choosing copies whatever texture the thumbnail holds at click time, which may be none if
        // its download has not finished.
        thumbnail.GetComponent<Button>().onClick.AddListener(() => ChoosePhoto(photo.id, image));
    }

    private void ChoosePhoto(string id, RawImage image)
    {
        actualPhotoID = id;
        preview.SetActive(true);
        previewImage.texture = image.texture;
    }
}
