// Stand-in for Easy Save 2's ES2Web and ES2Settings: uploads through UnityEngine.WWW, written from the game's calls.
using System.Collections;
using UnityEngine;

public class ES2Settings
{
    /// <summary>
    /// Stored but never read: nothing in this stub encrypts the uploaded bytes, unlike Easy Save 2.
    /// </summary>
    public bool encrypt;
    public string webPassword = "";
    public string webUsername = "";
    public string webFilename = "";
    public string tag = "";
}

public class ES2Web
{
    public ES2Settings settings = new ES2Settings();
    readonly string url;

    public ES2Web(string url)
    {
        this.url = url;
    }

    public IEnumerator UploadRaw(byte[] data)
    {
        WWWForm form = new WWWForm();
        form.AddField("webUsername", settings.webUsername);
        form.AddField("webPassword", settings.webPassword);
        form.AddField("webFilename", settings.webFilename);
        form.AddField("tag", settings.tag);
        form.AddBinaryData("data", data, settings.webFilename, "application/octet-stream");
        WWW www = new WWW(url, form);
        yield return www;
    }
}
