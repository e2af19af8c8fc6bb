/*
 * Makes a coin hop once: after Init it rises and falls back to its starting height over half a
 * second, then returns itself to its pool if one is set.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinCtrl : MonoBehaviour
{
    public ObjectPool pool = null;

    public void Init()
    {
        StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        float timer = 0f;
        float mtimer = 180f;
        float speed = 360f;

        float fStarty = transform.position.y;

        while (timer < mtimer)
        {
            yield return null;

            // timer is an angle in degrees: at 360 per second it reaches 180 after 0.5 s, so the
            // sine raises y by up to 1 unit at 0.25 s and brings it back down.
            timer += Time.deltaTime * speed;

            Vector2 vec2 = transform.position;
            vec2.y = fStarty + Mathf.Sin(Mathf.Deg2Rad * timer);
            transform.position = vec2;
        }

        if (pool != null)
            pool.Free(gameObject);
    }
}
