using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps each AudioSource of its object at its own volume while the sound setting is on, and at 0
/// while it is off: looping sources follow AppData.bBGM, the others AppData.bSFX. On the
/// SoundManager sources are named by clip; on a skill or boss object Play(i) plays its i-th source.
/// </summary>
public class CustomSoundSource : MonoBehaviour
{
    List<AudioSource> liSources = new List<AudioSource>();
    Dictionary<AudioSource, float> dicBGMVolumes = new Dictionary<AudioSource, float>();
    Dictionary<AudioSource, float> dicSFXVolumes = new Dictionary<AudioSource, float>();

    Coroutine procCheck = null;

    /// <summary>
    /// Takes in the object's sources not known yet, with their present volume as their own, then
    /// applies the settings. Pooled objects call it on every use.
    /// </summary>
    public void Init()
    {
        foreach (AudioSource source in GetComponents<AudioSource>())
        {
            if (liSources.Contains(source))
                continue;

            liSources.Add(source);
            if (source.loop)
                dicBGMVolumes[source] = source.volume;
            else
                dicSFXVolumes[source] = source.volume;
        }

        RefleshBGMVolum();
        RefleshSFXVolum();
    }

    public void SetBGMVolume(string _name, float _volume)
    {
        SetVolume(dicBGMVolumes, _name, _volume);
        RefleshBGMVolum();
    }

    public void SetSFXVolume(string _name, float _volume)
    {
        SetVolume(dicSFXVolumes, _name, _volume);
        RefleshSFXVolum();
    }

    void SetVolume(Dictionary<AudioSource, float> _dic, string _name, float _volume)
    {
        foreach (AudioSource source in liSources)
        {
            if (source.clip != null && source.clip.name == _name)
            {
                dicBGMVolumes.Remove(source);
                dicSFXVolumes.Remove(source);
                _dic[source] = _volume;
            }
        }
    }

    public void RefleshSFXVolum()
    {
        foreach (KeyValuePair<AudioSource, float> pair in dicSFXVolumes)
            pair.Key.volume = (bool)AppData.bSFX ? pair.Value : 0f;
    }

    public void RefleshBGMVolum()
    {
        foreach (KeyValuePair<AudioSource, float> pair in dicBGMVolumes)
            pair.Key.volume = (bool)AppData.bBGM ? pair.Value : 0f;
    }

    public void Play(int _idx)
    {
        if (liSources.Count == 0)
            Init();

        if (_idx < liSources.Count)
            liSources[_idx].Play();
    }

    /// <summary>
    /// Re-applies the SFX setting every frame while the object is active, so a pooled sound
    /// follows a change made in the settings.
    /// </summary>
    public void StartCheckSFXVolum()
    {
        if (procCheck != null)
            StopCoroutine(procCheck);

        procCheck = StartCoroutine(CheckSFXVolum());
    }

    IEnumerator CheckSFXVolum()
    {
        while (true)
        {
            RefleshSFXVolum();
            yield return null;
        }
    }
}
