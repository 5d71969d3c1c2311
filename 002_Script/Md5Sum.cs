/*
 * MD5 of a string's UTF-8 bytes as 32 lowercase hex digits, e.g. Calc("abc") is
 * "900150983cd24fb0d6963f7d28e17f72".
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class Md5Sum
{
    public static string Calc(string text)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
