using UnityEngine;

/// <summary>
/// General container class for each sound clip being played. This handles:
/// Playing, stopping, onCompleteClip and disposing of the object.
/// </summary>
public class WMSoundClip
{
    public delegate void SoundOverDelegate(params object[] args);

    private AudioClipCache _soundClip;
    private AudioSource _source;
    private object[] _completionArgs;
    private SoundOverDelegate _completionHandler;

    private float _volume;
    private float _normalizedVolume;
    private float _timeStamp;
    private bool _disposed;
    private bool _isStopped;
    private bool _doForce;

    public WMSoundClip(GameObject gO, AudioClipCache pClip, float pVolume, bool pLoop, float pPitch = 1.0f, bool pForce = false)
    {
        _source = gO.AddComponent<AudioSource>();
        _source.playOnAwake = false;
        _source.clip = pClip.clip;
        _volume = pVolume;
        _source.volume = pVolume;
        _source.loop = pLoop;
        _source.pitch = pPitch;
        _completionHandler = null;

        _soundClip = pClip;
        _soundClip.retain();

        _source.Play();

        _disposed = false;
        // The normalized volume starts full, so the source plays at pVolume; muting and unmuting
        // set it to 0 and back to 1.
        volume = 1.0f;
        _isStopped = false;
        _doForce = pForce;
    }

    public void dispose()
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;

        // Stop runs before the clip is released and the AudioSource destroyed, since stop uses the
        // source.
        stop();

        _soundClip.release();
        _soundClip = null;

        Object.Destroy(_source);
        _source = null;

        _completionArgs = null;
        _completionHandler = null;
    }

    public string id
    {
        get { return _soundClip.id; }
    }

    public bool disposed
    {
        get { return _disposed; }
    }

    /// <summary>
    /// Gets or sets the normalized volume, applied on top of the clip's own volume.
    /// </summary>
    public float volume
    {
        get { return _normalizedVolume; }
        set
        {
            if (_isStopped) // a stopped clip stays silent
            {
                _volume = 0f; // this variable is there for setting specific volume for sound clips
            }
            _normalizedVolume = value;
            _source.volume = _volume * _normalizedVolume;
        }
    }

    /// <summary>
    /// Stops the clip.
    /// </summary>
    public void stop()
    {
        _isStopped = true;
        _source.Stop();
    }

    /// <summary>
    /// Pause the current clip. Will resume from where it left off.
    /// </summary>
    public void pause()
    {
        // Forced clips ignore pause and resume, so they keep playing while sound is deactivated.
        if (!_doForce)
        {
            _timeStamp = _source.time;
            _source.Pause();
        }
    }

    /// <summary>
    /// Resumes to the last point before a pause if not forced.
    /// </summary>
    public void resume()
    {
        if (!_source.isPlaying && !_isStopped && !_disposed && !_doForce)
        {
            _source.time = _timeStamp;
            _source.Play();
        }
    }

    /// <summary>
    /// Checks for a completed clip. Has built in dispose triggering.
    /// </summary>
    public void checkComplete()
    {
        // Looping clips never complete here, and nothing completes while the game is paused, so a
        // paused source is not taken for a finished one.
        if (!_disposed && !_source.isPlaying && !_source.loop && !Main.isPaused)
        {
            if (_completionHandler != null)
            {
                _completionHandler(_completionArgs);
            }
            dispose();
        }
    }

    /// <summary>
    /// Fires an event when a clip is completed. Must allow loop flag to be false.
    /// </summary>
    public WMSoundClip onComplete(SoundOverDelegate pFunction, params object[] pArgs)
    {
        _completionHandler = pFunction;
        _completionArgs = pArgs;
        return this;
    }
}
