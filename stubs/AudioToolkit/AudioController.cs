// Stand-in for the audio toolkit's AudioController: keeps category volumes, plays nothing.
using System.Collections.Generic;

public static class AudioController
{
    static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

    public static void Play(string audioID)
    {
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        volumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        return volumes.TryGetValue(name, out float v) ? v : 1f;
    }
}
