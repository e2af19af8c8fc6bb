/*
 * Makes the sprite's alpha pulse between 0 and 1 without end, starting from its current color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightGlow : MonoBehaviour
{
    private SpriteRenderer spr;
    void Start()
    {
        if (spr == null)
            spr = GetComponent<SpriteRenderer>();
        StartCoroutine(Glow());
    }

    IEnumerator Glow()
    {
        float t = 0;
        Color col = spr.color;

        while (true)
        {
            // t grows 45 per second and is read as degrees, and |sin| repeats every 180 degrees,
            // so one fade in and out takes 4 seconds.
            float val = Mathf.Abs(Mathf.Sin(t * Mathf.Deg2Rad));
            col.a = val;
            spr.color = col;
            yield return null;
            t += Time.deltaTime * 45f;

        }
    }
}
