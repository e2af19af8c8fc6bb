/*
 * Plays the attached particle system once for each Init call and restarts it if a play is still
 * running. OnDisable stops the running play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponGlow : MonoBehaviour
{
    private ParticleSystem spr = null;
    private Coroutine procAnim = null;

    private void Start()
    {
        if (spr == null)
        {
            spr = gameObject.GetComponent<ParticleSystem>();
        }
    }

    public void Init()
    {
        if(spr == null)
            spr = gameObject.GetComponent<ParticleSystem>();

        if (procAnim == null)
        {
            procAnim = StartCoroutine(GlowAnim());
        }
        else
        {
            StopCoroutine(procAnim);
            procAnim = StartCoroutine(GlowAnim());
        }
    }

    IEnumerator GlowAnim()
    {
        spr.Play();
        // The wait is the duration divided by the playback speed. For example, a duration of 1 s
        // at speed 2 waits 0.5 s. Clearing procAnim afterwards lets the next Init start a fresh
        // play.
        yield return new WaitForSeconds(spr.duration / spr.playbackSpeed);
        spr.Stop();

        procAnim = null;
    }

    private void OnDisable()
    {
        if (procAnim != null)
            StopCoroutine(procAnim);
    }
}
