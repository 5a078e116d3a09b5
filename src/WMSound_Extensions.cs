using UnityEngine;

/// <summary>
/// Simple alternative class to build a cache of clips into, allowing use of a single data set.
/// </summary>
public class AudioClipCache
{
    private string _id;
    private AudioClip _clip;
    private int _playCount;

    public AudioClipCache(AudioClip pClip, string pId)
    {
        _id = pId;
        _clip = pClip;
        _playCount = 0;
    }

    public void dispose()
    {
        // Unloading frees the asset for every holder, so call only when isInUse is false.
        Resources.UnloadAsset(_clip);
        _clip = null;
    }

    public AudioClip clip
    {
        get { return _clip; }
    }

    public string id
    {
        get { return _id; }
    }

    /// <summary>
    /// Each playing WMSoundClip retains once on creation and releases once on dispose.
    /// </summary>
    public void retain()
    {
        _playCount++;
    }

    public void release()
    {
        _playCount--;
    }

    public bool isInUse
    {
        get { return _playCount > 0; }
    }
}

/// <summary>
/// Simple struct for a music queue. Holds a song's name, volume and loop flag.
/// </summary>
struct MusicQueue
{
    public string id;
    public float volume;
    public bool loop;

    public MusicQueue(string pId, float pVolume, bool pLoop)
    {
        id = pId;
        volume = pVolume;
        loop = pLoop;
    }
}
