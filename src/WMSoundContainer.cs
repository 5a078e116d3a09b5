using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores sounds in the editor. Pre-load these sounds.
/// </summary>
public class WMSoundContainer : MonoBehaviour
{
    public List<AudioClip> sounds;

    // Use this for initialization
    void Start()
    {
        // Keeps the component's object alive across scene loads so the sounds stay referenced.
        DontDestroyOnLoad(this);
    }
}
