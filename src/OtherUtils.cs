using System;
using System.Security.Cryptography;
using System.Text;

public static class OtherUtils
{
    /// <summary>
    /// The MD5 of the text's UTF-8 bytes as lower-case hex.
    /// </summary>
    public static string Md5Sum(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
}
