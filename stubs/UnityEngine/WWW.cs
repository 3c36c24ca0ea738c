// Stand-in for UnityEngine.WWW: the older download API, carried out by a UnityWebRequest.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public override bool keepWaiting
        {
            get { return !m_Request.isDone; }
        }

        public string url
        {
            get { return m_Request.url; }
        }

        public bool isDone
        {
            get { return m_Request.isDone; }
        }

        public float progress
        {
            get { return Mathf.Max(m_Request.downloadProgress, 0f); }
        }

        public float uploadProgress
        {
            get { return Mathf.Max(m_Request.uploadProgress, 0f); }
        }

        public int bytesDownloaded
        {
            get { return (int)m_Request.downloadedBytes; }
        }

        /// <summary>Null when all went well; otherwise what failed, or the status of an HTTP error.</summary>
        public string error
        {
            get
            {
                if (!m_Request.isDone)
                {
                    return null;
                }
                if (m_Request.isNetworkError)
                {
                    return m_Request.error;
                }
                if (m_Request.isHttpError)
                {
                    string status = m_Request.error ?? "";
                    return status.StartsWith("HTTP/") && status.IndexOf(' ') > 0 ? status.Substring(status.IndexOf(' ') + 1) : status;
                }
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                // Before the download is done this gives an empty array with no message, where
                // Unity's WWW also logs an error about reading an unfinished download.
                if (!m_Request.isDone || m_Request.downloadHandler == null)
                {
                    return new byte[0];
                }
                return m_Request.downloadHandler.data ?? new byte[0];
            }
        }

        public string text
        {
            get
            {
                if (!m_Request.isDone || m_Request.downloadHandler == null)
                {
                    return "";
                }
                return m_Request.downloadHandler.text ?? "";
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_Request.GetResponseHeaders() ?? new Dictionary<string, string>(); }
        }

        /// <summary>A new texture of the downloaded image each time it is read (8x8 and blank when the data is no image).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(8, 8);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        /// <summary>
        /// Gives the same readable texture as texture, where Unity's textureNonReadable gives one
        /// whose pixel data is not kept for scripts to read.
        /// </summary>
        public Texture2D textureNonReadable
        {
            get { return texture; }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (m_Request.isDone && error == null)
            {
                texture.LoadImage(bytes);
            }
        }

        public void Dispose()
        {
            m_Request.Dispose();
        }

        public static string EscapeURL(string s)
        {
            return UnityWebRequest.EscapeURL(s);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            return UnityWebRequest.EscapeURL(s, e);
        }

        public static string UnEscapeURL(string s)
        {
            return UnityWebRequest.UnEscapeURL(s);
        }

        public static string UnEscapeURL(string s, Encoding e)
        {
            return UnityWebRequest.UnEscapeURL(s, e);
        }
    }
}
