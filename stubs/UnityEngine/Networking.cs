// Stand-in for the part of Unity's UnityEngine.Networking that the game calls: UnityWebRequestTexture,
// UnityWebRequest and DownloadHandlerTexture. There is no network here and AirConsole's picture server is not
// on this machine: a request for an AirConsole profile-picture address (.../api/profile-picture?uid=U&size=N)
// is answered with a blank N x N texture (placeholder art); any other address can't be reached. The answer is
// there when the request is sent; a coroutine that yields the send goes on in the next frame.
using System;
using System.Web;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        internal Texture2D texture;

        internal UnityWebRequest(string url) { this.url = url; }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get { return error != null; } }
        /// <summary>
        /// Always false in this stub; Unity sets it for a response code of 400 or more.
        /// </summary>
        public bool isHttpError { get { return false; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Uri uri;
            int size;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Host == "www.airconsole.com" && uri.AbsolutePath == "/api/profile-picture"
                && int.TryParse(HttpUtility.ParseQueryString(uri.Query)["size"], out size))
            {
                texture = new Texture2D(size, size);
            }
            else
            {
                error = "Cannot resolve destination host";
            }
            return new UnityWebRequestAsyncOperation();
        }

        // nothing native to release here; the downloaded texture is let go
        public void Dispose() { texture = null; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri); }
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) { return www.texture; }
    }
}
