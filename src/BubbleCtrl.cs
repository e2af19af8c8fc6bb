/*
 * Animates a floating bubble with two endless coroutines started together: one drifts the first
 * child in a random direction that is re-chosen about once a second, and the other pulses the
 * root's scale. Only the child moves, so the root keeps its place.
 */
using System.Collections;
using UnityEngine;

public class BubbleCtrl : StageObjBaseCtrl
{
    void Start()
    {
        StartCoroutine(SideStep());
        StartCoroutine(Bounce());
    }

    IEnumerator SideStep()
    {
        GameObject spr = transform.GetChild(0).gameObject;

        float timer = 0;
        float randomAngle = UnityEngine.Random.Range(0f, 360f);

        Vector2 dir = (Quaternion.Euler(0f, 0f, randomAngle) * Vector2.right).normalized;
        {   
            while (true)
            {
                yield return null;

                timer += Time.deltaTime;

                Vector2 v = spr.transform.position;
                v += dir * 0.10f * Time.deltaTime;
                spr.transform.position = v;

                if (timer > 1f) {
                    randomAngle = UnityEngine.Random.Range(0f, 360f);
                    dir = (Quaternion.Euler(0f, 0f, randomAngle) * Vector2.right).normalized;
                    timer = 0; 
                }
            }
        }
    }
    IEnumerator Bounce()
    {
        float timer = 0;

        while (true)
        {
            yield return null;
            timer += Time.deltaTime;

            float amplitude = 0;
            {
                // Scale swings between 0.25 and 0.15: at t = 2 s, |sin 90°|·0.1 = 0.1 gives 0.15,
                // and |sin| repeats every 180°, so the pulse repeats every 4 s.
                amplitude = Mathf.Abs(Mathf.Sin(timer * 45 * Mathf.Deg2Rad) * 0.1f);
            }

            Vector3 scale = transform.localScale;
            scale.x = 0.25f - amplitude;
            scale.y = 0.25f - amplitude;

            transform.localScale = scale;
        }
    }
}
