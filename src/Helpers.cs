/*
 * Static utilities: DateTime to and from Unix seconds counted from a fixed UTC epoch, lowercase
 * hex MD5 of text, and Android's SDK level read through the Java bridge.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Helpers
{
    static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Unix seconds now (UTC).
    /// </summary>
    public static double GetTimeStamp()
    {
        return ConvertToUnixTimestamp(DateTime.UtcNow);
    }

    public static double ConvertToUnixTimestamp(DateTime date)
    {
        // ToUniversalTime treats Local and Unspecified values as local time and leaves a Utc value
        // unchanged, so GetTimeStamp passes UtcNow straight through.
        return (date.ToUniversalTime() - epoch).TotalSeconds;
    }

    public static DateTime ConvertFromUnixTimestamp(double timestamp)
    {
        // The result has Utc kind, so ConvertToUnixTimestamp turns it back into the same number.
        return epoch.AddSeconds(timestamp);
    }

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 bytes.
    /// </summary>
    public static string Md5Sum(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        StringBuilder sb = new StringBuilder(32);
        // Two hex digits per byte: MD5's 16 bytes give the 32 characters reserved above.
        for (int i = 0; i < hash.Length; i++)
            sb.Append(hash[i].ToString("x2"));
        return sb.ToString();
    }

    /// <summary>
    /// Android's SDK_INT; 0 where there is no Java VM.
    /// </summary>
    public static int GetSDKLevel()
    {
        try
        {
            AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
            return version.GetStatic<int>("SDK_INT");
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
