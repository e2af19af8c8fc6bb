/*
 * Flashes the attached sprite once for each Init call by fading its alpha up and back down. A call
 * during a flash restarts it, and OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponGlow2 : MonoBehaviour
{
    private SpriteRenderer spr = null;
    private Coroutine procAnim = null;

    private void Start()
    {
        if (spr == null)
        {
            spr = gameObject.GetComponent<SpriteRenderer>();
        }
    }

    public void Init()
    {
        if(spr == null)
            spr = gameObject.GetComponent<SpriteRenderer>();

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
        float timer = 0.0f;
        float mtimer = 0.5f;
        float deg = 0;
        // The speed covers 180 degrees in mtimer, so |sin| goes 0, 1, 0 over 0.5 s. At 0.25 s, deg
        // is 90 and alpha is 1.
        float speed = 180.0f / mtimer;

        spr.color = new Color(1, 1, 1, 0);

        while (timer < mtimer)
        {
            spr.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            yield return null;

            timer += Time.deltaTime;
            deg += Time.deltaTime * speed;
        }

        // Alpha is reset to 0 because the last frame inside the loop can leave it above zero.
        spr.color = new Color(1, 1, 1, 0);
        procAnim = null;
    }

    private void OnDisable()
    {
        if (procAnim != null)
            StopCoroutine(procAnim);
    }
}
