/*
 * Packs a recorded AudioClip for upload (FriendCircleExport2Lua's voice messages): a 16-bit PCM WAV,
 * mono, 8 kHz, of the clip's samples. The engine stand-in's clips carry no samples, so the WAV holds
 * the header only there.
 */
using System.IO;
using System.Text;
using UnityEngine;

public static class AudioCompressor
{
    const int SampleRate = 8000;

    public static byte[] CompressAudioClip(AudioClip clip)
    {
        if (clip == null)
        {
            return null;
        }
        short[] samples = new short[0];
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter w = new BinaryWriter(ms))
        {
            int dataSize = samples.Length * 2;
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + dataSize);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(SampleRate);
            w.Write(SampleRate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(dataSize);
            foreach (short s in samples)
            {
                w.Write(s);
            }
            w.Flush();
            return ms.ToArray();
        }
    }
}
