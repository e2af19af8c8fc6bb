/*
 * Fades the first SpriteRenderer found on this object or its children from transparent to opaque
 * white over 0.5 s. Init stops any fade still running before starting a new one, so two coroutines
 * never write the colour at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonBulletColorCtrl : MonoBehaviour
{
    private Coroutine procAnim;

    public void Init()
    {
        if (procAnim != null)
        {
            StopCoroutine(procAnim);
        }
        procAnim = StartCoroutine(Anim());
    }

    private IEnumerator Anim()
    {
        SpriteRenderer spr = GetComponentInChildren <SpriteRenderer>();
        Color start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color end = Color.white;
        float timer = 0.0f;
        float mtimer = 0.5f;
        spr.color = start;
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        // The loop exits with t still below 1, so the final colour is set exactly.
        spr.color = end;
    }
}
