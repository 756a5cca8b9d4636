// Stand-in for PhaaxTTS, a text-to-speech plug-in: Say logs what it would speak and plays for a second of game time.
using UnityEngine;

public static class PhaaxTTS
{
    static float playingUntil = -1;

    public static void Say(string language, string text, float pitch, float rate)
    {
        Debug.Log("PhaaxTTS (" + language + "): " + text);
        playingUntil = Time.time + 1;
    }

    public static bool IsPlaying()
    {
        return Time.time < playingUntil;
    }

    public static bool IsLoading()
    {
        return false;
    }
}
