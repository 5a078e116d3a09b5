using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound utility class for managing game objects and sound effects.
/// </summary>
public class WMSound
{
    /* Handles whether or not a sound is active, including if a popup
     * is open or on initial loading. */
    private const int _SOUND_ACTIVE_CASES_SIZE = 9;

    private GameObject _object;
    private Dictionary<string, AudioClipCache> _loadedClips;
    private List<WMSoundClip> _playingSounds;
    private WMSoundClip _playingMusic;
    private List<MusicQueue> _queuedMusic;

    private bool[] _soundActiveCases;
    private bool _isActive = true;
    
    public WMSound()
    {
        _soundActiveCases = new bool[_SOUND_ACTIVE_CASES_SIZE];
        for (int i = 0; i < _soundActiveCases.Length; i++)
        {
            _soundActiveCases[i] = true;
        }

        _loadedClips = new Dictionary<string, AudioClipCache>();
        _playingSounds = new List<WMSoundClip>();
        _queuedMusic = new List<MusicQueue>();
        _playingMusic = null;
    }

    public bool isActive
    {
        get { return _isActive; }
    }

    public void setGameObject(GameObject pObject)
    {
        _object = pObject;
    }

    /// <summary>
    /// This function turns off audio if audio needs to be turned off
    /// </summary>
    public void deactivate(SoundActiveCases pSoundActiveCases)
    {
        if (_object == null)
        {
            return;
        }

        Debug.Log("Sound Deactivate: " + pSoundActiveCases);
        // Any single case set false silences sound until activate has set every case back to true.
        _soundActiveCases[((int)pSoundActiveCases)] = false;

        _isActive = false;

        pauseSounds();
        if (_playingMusic != null)
        {
            _playingMusic.pause();
        }
    }

    /// <summary>
    /// This function turns on audio if nothing is being active, so
    /// if popup is opened and then loading is called, audio continues through
    /// the game but it will stay off until another call turns it on.
    /// </summary>
    public bool activate(params SoundActiveCases[] pSoundActiveCases)
    {
        if (_object == null)
        {
            return false;
        }

        // Only the listed cases are restored; returns false while any other case is still off,
        // leaving audio paused.
        for(int i = 0; i < pSoundActiveCases.Length; i++)
        {
            _soundActiveCases[((int)pSoundActiveCases[i])] = true;
        }

        for (int i = 0; i < _soundActiveCases.Length; i++)
        {
            if (!_soundActiveCases[i])
            {
                return false;
            }
        }

        _isActive = true;
        resumeSounds();
        if (_playingMusic != null)
        {
            _playingMusic.resume();
        }
        return true;
    }

    /// <summary>
    /// Plays a music track using the sound at the given slot and id.
    /// </summary>
    public WMSoundClip playMusic(string pId, float pVol = 1, bool pLoop = true)
    {
        /* No ID so quit */
        if (pId == string.Empty)
        {
            Debug.Log("[WMSound](playMusic) Can't play music without an id.");
            return null;
        }

        /* Try to get the clip. quit if not found. */
        AudioClipCache mThisRef = _getClip(pId);
        if (mThisRef == null)
        {
            return null;
        }

        /* Release on existing clip */
        if (_playingMusic != null)
        {
            _playingMusic.dispose();
            _playingMusic = null;
        }

        /* Create the new clip. */
        _playingMusic = new WMSoundClip(_object, mThisRef, pVol, pLoop);
        // Replaces any current track immediately; queued music waits for a track to finish, not
        // for this call.
        mThisRef = null;

        /**
         * Check if the user has muted music or sound.
         * If so, mute the sound.
         */
        if (SaveManager.instance.saveData.gameData.isMusicMuted || WMNativeBridge.checkDeviceMusicPlaying() ||
            WMNativeBridge.checkDevicePhoneCall() || ConstantsDebug.CheckIfOptionSilenceAudio())
        {
            // Muting sets the normalized volume to 0 so the clip's own volume is kept for
            // unmuting.
            _playingMusic.volume = 0; /* Reserved as the object's normal value. */
        }
        
        return _playingMusic;
    }

    /// <summary>
    /// Queues up music to play after currently playing music has finished.
    /// </summary>
    public void queueMusic(string pId, float pVol = 1, bool pLoop = true, bool pClearQueue = false)
    {
        if (pClearQueue)
        {
            _queuedMusic.Clear();
        }
        _queuedMusic.Add(new MusicQueue(pId, pVol, pLoop));
    }

    /// <summary>
    /// Clears all music currently in queue.
    /// </summary>
    public void clearMusicQueue()
    {
        _queuedMusic.Clear();
    }

    /// <summary>
    /// Plays a sound using the sound at the given slot and id.
    /// </summary>
    public WMSoundClip playClip(string pId, float pVol = 1, bool pStopOtherInstances = true, bool pLoop = false
        , bool pForce = false, float pPitch = 1.0f)
    {
        /* No ID so quit */
        if (pId == string.Empty)
        {
            Debug.Log("[WMSound](playClip) Can't play sound without an id.");
            return null;
        }

        /* Try to get the clip. quit if not found. */
        AudioClipCache mThisRef = _getClip(pId);
        if (mThisRef == null)
        {
            return null;
        }

        /* Check on removing other sounds */
        if (pStopOtherInstances)
        {
            // Matching clips are only stopped here; update disposes and removes them once they
            // report complete.
            foreach (WMSoundClip itSoundClip in _playingSounds)
            {
                if (itSoundClip.id == pId)
                {
                    itSoundClip.stop();
                }
            }
        }

        /* Create the new clip. */
        WMSoundClip mClip = new WMSoundClip(_object, mThisRef, pVol, pLoop, pPitch, pForce);
        mThisRef = null; 
        _playingSounds.Add(mClip);

        /**
         * Check if the user has muted music or sound.
         * If so, mute the sound.
         */
        if (SaveManager.instance.saveData.gameData.isSfxMuted || ConstantsDebug.CheckIfOptionSilenceAudio() ||
            WMNativeBridge.checkDevicePhoneCall())
        {
            mClip.volume = 0.0f; /* Reserved as the object's normal value. */
        }

        return mClip;
    }

    /// <summary>
    /// This will play a random clip from a list of clips.
    /// </summary>
    /// <param name="pIds">The sound id's</param>
    /// <param name="pVol">The volume of the clip</param>
    /// <param name="pStopOtherInstances">Stop any already playing sounds of this clip.</param>
    /// <param name="pLoop">Determine if we want to loop this sound or not.</param>
    /// <param name="pPitch">Allows you to alter the pitch of the sound, between 1.0 to -3.0 for reverse playback!</param>
    /// <returns>The WMSoundClip that was played.</returns>
    public WMSoundClip playRandomClipFrom(string[] pIds, float pVol = 1, bool pStopOtherInstances = true, bool pLoop = false, bool pForce = false, float pPitch = 1.0f)
    {
        if (pIds != null)
        {
            // The upper bound passed is Length - 1, so the random helper must treat it as
            // inclusive to reach the last id. An empty array is not guarded.
            int mCurIndexToPlay = WMUtils.getRandom(0, pIds.Length - 1);
            return playClip(pIds[mCurIndexToPlay], pVol, pStopOtherInstances, pLoop, pForce, pPitch);
        }

        return null;
    }

    /// <summary>
    /// Checks if a sound of the following is currently playing.
    /// </summary>
    public bool isPlaying(string pId)
    {
        foreach (WMSoundClip itClips in _playingSounds)
        {
            if (itClips.id == pId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stops a clip by the ID passed.
    /// </summary>
    public void stopClip(string pId)
    {
        /* Count down for if one stopping removes the index. */
        int n = _playingSounds.Count;
        while (n --> 0 )
        {
            if (_playingSounds[n].id == pId)
            {
                _playingSounds[n].stop();
            }
        }
    }

    /// <summary>
    /// Stops all playing sounds.
    /// </summary>
    public void resetSounds()
    {
        int n = _playingSounds.Count;
        while (n --> 0)
        {
            _playingSounds[n].stop();
        }
    }

    /// <summary>
    /// Pauses all clips if it has a time remaining.
    /// </summary>
    public void pauseSounds()
    {
        foreach (WMSoundClip itClips in _playingSounds)
        {
            itClips.pause();
        }
    }

    /// <summary>
    /// Resumes all clips from where they were when paused.
    /// </summary>
    public void resumeSounds()
    {
        foreach (WMSoundClip itClips in _playingSounds)
        {
            itClips.resume();
        }
    }

    /// <summary>
    /// Sets the mute flag for sfx.
    /// </summary>
    public void setMuteSfx(bool pMute)
    {
        SaveManager.instance.saveData.gameData.isSfxMuted = pMute;
        foreach (WMSoundClip itClips in _playingSounds)
        {
            // Unmuting restores normalized volume to 1, not the value set when the clip was
            // played.
            itClips.volume = SaveManager.instance.saveData.gameData.isSfxMuted ? 0 : 1;
        }
    }

    /// <summary>
    /// Sets the mute flag for music.
    /// </summary>
    public void setMuteMusic(bool pMute)
    {
        SaveManager.instance.saveData.gameData.isMusicMuted = pMute;
        if (_playingMusic != null)
        {
            _playingMusic.volume = SaveManager.instance.saveData.gameData.isMusicMuted ? 0 : 1;
        }
    }

    /// <summary>
    /// Stops the current music clip that's playing.
    /// </summary>
    public void stopMusic()
    {
        if (_playingMusic != null)
        {
            _playingMusic.dispose();
            _playingMusic = null;
        }
    }

    /// <summary>
    /// Pre-loads clips so they don't hitch on properness. Accepts one to many and iterates through.
    /// Dispose of these manually after done.
    /// </summary>
    public void cacheClips(params string[] pClips)
    {
        foreach (string itClips in pClips)
        {
            _getClip(itClips);
        }
    }

    /// <summary>
    /// Removes any cache on clips that aren't currently in use.
    /// </summary>
    public void unloadCachedClips()
    {
        List<string> mRemovals = new List<string>();
        foreach (string itId in _loadedClips.Keys)
        {
            if (!_loadedClips[itId].isInUse)
            {
                _loadedClips[itId].dispose();
                mRemovals.Add(itId);
            }
        }
        // Keys are removed after the loop because the dictionary cannot change while its keys are
        // enumerated.
        while (mRemovals.Count > 0)
        {
            _loadedClips.Remove(mRemovals[mRemovals.Count - 1]);
            mRemovals.RemoveAt(mRemovals.Count - 1);
        }
        mRemovals = null;
    }

    /// <summary>
    /// Manages the music and sound clips' status defaulting back to origin point.
    /// </summary>
    public void update(float dt)
    {
        if (_playingMusic != null)
        {
            _playingMusic.checkComplete();
            // A finished non-looping track is disposed by checkComplete; only then is the next
            // queued track started.
            if (_playingMusic.disposed)
            {
                _playingMusic = null;
                if (_queuedMusic.Count > 0)
                {
                    MusicQueue mMusic = _queuedMusic[0];
                    _queuedMusic.RemoveAt(0);

                    playMusic(mMusic.id, mMusic.volume, mMusic.loop);
                }
            }
        }

        int n = _playingSounds.Count;
        // Iterates backwards so RemoveAt does not skip the next element.
        while (n --> 0)
        {
            _playingSounds[n].checkComplete();
            if (_playingSounds[n].disposed)
            {
                _playingSounds.RemoveAt(n);
            }
        }
    }

    private AudioClipCache _getClip(string pId)
    {
        // Cache keys replace "_EN" with the current language code, so one id resolves to the clip
        // for the active language.
        if (!_loadedClips.ContainsKey(pId.Replace("_EN", "_" + LanguageManager.instance.getLanguage())))
        {
            if (!_cacheClip(pId))
            {
                return null;
            }
        }

        return _loadedClips[pId.Replace("_EN", "_" + LanguageManager.instance.getLanguage())];
    }

    /// <summary>
    /// Private function to add clips to the cache as needed.
    /// </summary>
    private bool _cacheClip(string pId)
    {
        AudioClip mClip = RalnoTec.instance.assets.loadClip(pId);
        if (mClip != null)
        {
            // Add throws if this translated key is already cached, so callers must check first as
            // _getClip does.
            _loadedClips.Add(pId.Replace("_EN", "_" + LanguageManager.instance.getLanguage()), new AudioClipCache(mClip, pId));
        }
        else
        {
            return false;
       }
        mClip = null;
        return true;
    }
}
