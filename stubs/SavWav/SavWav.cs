// Stand-in for SavWav, a WAV utility: trims silence from a clip and writes it as a 16-bit PCM WAV file or as Base64.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class SavWav
{
    // Drops the sample frames at the start and end whose magnitude is not above min.
    public static AudioClip TrimSilence(AudioClip clip, float min)
    {
        float[] samples = Samples(clip);
        int start = 0, end = samples.Length;
        while (start < end && Math.Abs(samples[start]) <= min)
        {
            start++;
        }
        while (end > start && Math.Abs(samples[end - 1]) <= min)
        {
            end--;
        }
        start -= start % clip.channels;
        end += (clip.channels - end % clip.channels) % clip.channels;
        float[] kept = new float[end - start];
        Array.Copy(samples, start, kept, 0, kept.Length);
        AudioClip trimmed = AudioClip.Create(clip.name, kept.Length / clip.channels, clip.channels, clip.frequency, false);
        trimmed.SetData(kept, 0);
        return trimmed;
    }

    // Writes the clip to persistentDataPath/filename (.wav added where missing).
    public static bool Save(string filename, AudioClip clip)
    {
        string path = Path.Combine(Application.persistentDataPath, filename.EndsWith(".wav") ? filename : filename + ".wav");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Wav(clip));
        return true;
    }

    // The clip as a WAV file in Base64, for a form field.
    public static string SaveBatalla(AudioClip clip)
    {
        return Convert.ToBase64String(Wav(clip));
    }

    static float[] Samples(AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        return samples;
    }

    static byte[] Wav(AudioClip clip)
    {
        float[] samples = Samples(clip);
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(Encoding.ASCII.GetBytes("RIFF"));
        writer.Write(36 + samples.Length * 2);
        writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)clip.channels);
        writer.Write(clip.frequency);
        writer.Write(clip.frequency * clip.channels * 2);
        writer.Write((short)(clip.channels * 2));
        writer.Write((short)16);
        writer.Write(Encoding.ASCII.GetBytes("data"));
        writer.Write(samples.Length * 2);
        foreach (float sample in samples)
        {
            writer.Write((short)(Math.Clamp(sample, -1f, 1f) * 32767));
        }
        return stream.ToArray();
    }
}
