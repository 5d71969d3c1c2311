/*
 * Decrypts a byte buffer in place through a native library, picking the Android or iOS entry point
 * from the runtime platform; on any other platform the buffer is left unchanged.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class Encryption {
    [DllImport("encryption")]
    public static extern void hrgdecrypt(byte[] content, int len);

    [DllImport("__Internal")]
    public static extern void hrgdecrypt_ios(byte[] content, int len);

    public static void Hrgdecrypt(byte[] content, int len)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            hrgdecrypt(content, len);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            hrgdecrypt_ios(content, len);
        }
    }
}
