// Stand-in for UnityEngine.WWW and WWWForm: the older download API, carried out by a UnityWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        public WWW(string url, WWWForm form)
        {
            m_Request = UnityWebRequest.Post(url, form);
            m_Request.SendWebRequest();
        }

        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>())
        {
        }

        /// <summary>With data the request is a POST (form-urlencoded unless the headers say otherwise), without it a GET.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string method = postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST;
            UploadHandler upload = postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            m_Request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), upload);
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    m_Request.SetRequestHeader(header.Key, header.Value);
                }
            }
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

    /// <summary>Form fields, sent url-encoded, or as multipart/form-data once binary data is added.</summary>
    public class WWWForm
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Values = new List<byte[]>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly string m_Boundary = Guid.NewGuid().ToString("N");
        private bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? ""));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, null, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_Multipart)
                {
                    string body = string.Join("&", m_Names.Select((n, i) => UnityWebRequest.EscapeURL(n) + "=" + UnityWebRequest.EscapeURL(Encoding.UTF8.GetString(m_Values[i]))));
                    return Encoding.UTF8.GetBytes(body);
                }
                MemoryStream stream = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    StringBuilder head = new StringBuilder();
                    head.Append("--").Append(m_Boundary).Append("\r\n");
                    head.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
                    head.Append("Content-disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
                    if (m_FileNames[i] != null)
                    {
                        head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                    }
                    head.Append("\r\n\r\n");
                    byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(m_Values[i], 0, m_Values[i].Length);
                    stream.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                stream.Write(end, 0, end.Length);
                return stream.ToArray();
            }
        }
    }
}
