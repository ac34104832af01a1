/*
 * Downloads a file in the background and reports the end (error or none) through the callback,
 * run where the call was made (the main thread's frame loop). URLs are sent where the engine's
 * web requests go.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using UnityEngine.Networking;

public static class HttpDownLoad
{
    public static async void DownloadFileAsync(string url, string path, Action<AsyncCompletedEventArgs> callback)
    {
        Exception error = null;
        try
        {
            using (HttpClient client = new HttpClient())
            {
                File.WriteAllBytes(path, await client.GetByteArrayAsync(UnityWebRequest.Redirect(url)));
            }
        }
        catch (Exception e)
        {
            error = e;
        }
        callback(new AsyncCompletedEventArgs(error, false, null));
    }
}
