/*
 * Makes a sprite twinkle by looping its alpha through |sin| at a random speed picked when the
 * coroutine starts. It runs on unscaled time, so it keeps going when the time scale is zero.
 */
using System.Collections;
using UnityEngine;

public class ElemParts : MonoBehaviour
{
    private SpriteRenderer spr;

    Coroutine procSpark;
    public float fSpeed = 1;

    void Start() {
        if (spr == null) {
            spr = gameObject.GetComponent<SpriteRenderer>();
        }

        if (procSpark == null) {
            procSpark = StartCoroutine(Spark());
        } else {
            StopCoroutine(procSpark);
            procSpark = StartCoroutine(Spark());
        }
    }

    IEnumerator Spark() {
        float f = 0;
        var col = spr.color;
        // One fade in and out takes 1/fSpeed seconds; for example, a speed of 0.25 gives 4 s.
        fSpeed = Random.Range(0.15f, 0.35f);
        while (true) {
            col.a = Mathf.Abs(Mathf.Sin(180 * f * Mathf.Deg2Rad));
            spr.color = col;
            yield return null;
            f += Time.unscaledDeltaTime * fSpeed;
        }
    }
}
