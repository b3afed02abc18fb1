// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine): a real HTTP request through HttpClient, done in the background, written from the game's calls.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, string value, byte[] data, string fileName, string mime)> fields = new List<(string, string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { fields.Add((fieldName, value ?? "", null, null, null)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType = null)
        {
            fields.Add((fieldName, null, contents, fileName, mimeType ?? "application/octet-stream"));
        }

        // Form fields only: url-encoded; with binary data: multipart, as the engine sends them.
        internal HttpContent Content()
        {
            if (!fields.Exists(f => f.value == null))
            {
                return new FormUrlEncodedContent(fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, f.value)));
            }
            MultipartFormDataContent multi = new MultipartFormDataContent();
            foreach (var f in fields)
            {
                if (f.value != null)
                {
                    multi.Add(new StringContent(f.value), f.name);
                    continue;
                }
                ByteArrayContent part = new ByteArrayContent(f.data);
                part.Headers.ContentType = new MediaTypeHeaderValue(f.mime);
                multi.Add(part, f.name, f.fileName);
            }
            return multi;
        }
    }

    // A coroutine that yields it waits until the request is done; while it waits, each frame lasts
    // up to a frame's real time (1/30 s), as frames do in the engine.
    public class WWW : IEnumerator
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task request;
        private volatile bool done;
        private string err;
        private byte[] data = new byte[0];

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            request = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage res = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content()))
                    {
                        data = await res.Content.ReadAsByteArrayAsync();
                        if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                done = true;
            });
        }

        public string error { get { return done ? err : null; } }
        private byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public object Current { get { return null; } }
        public bool MoveNext() { request.Wait(33); return !done; }
        public void Reset() { }

        // Sizes the texture from the PNG header (IHDR); the pixels are not decoded.
        public void LoadImageIntoTexture(Texture2D texture)
        {
            byte[] b = bytes;
            if (b.Length >= 24 && Encoding.ASCII.GetString(b, 1, 3) == "PNG" && Encoding.ASCII.GetString(b, 12, 4) == "IHDR")
            {
                texture.SetSize(BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)));
            }
        }
    }
}
