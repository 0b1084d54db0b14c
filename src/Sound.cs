/*
 * Serializable settings for one named sound. AudioManager creates and assigns the hidden source at
 * runtime.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public bool loop;

    [HideInInspector]
    public AudioSource source;

    [Range(0.1f, 3f)]
    public float pitch = 1;
    [Range(0f, 1f)]
    public float pitchVariance = .1f;


    public AudioMixerGroup mixerGroup;
}
