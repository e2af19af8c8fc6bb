/*
 * Runs a timed spike trap. The thron object starts hidden; after fTimer seconds the loop shows it,
 * fades it in, holds it for a second, fades it out, hides it and waits fTimer again.
 */
using System.Collections;
using UnityEngine;

public class GroundThron : StageObjBaseCtrl
{
    public GameObject thron;
    public float fTimer = 1f;
    void Start()
    {

        thron.SetActive(false);

        StartCoroutine(TrapOn());
    }

    IEnumerator TrapOn() {

        yield return new WaitForSeconds(fTimer);

        while (true)
        {
            thron.SetActive(true);

            float t = 0;
            float mt = 0.3f;

            while (t < mt)
            {
                float a = (1f * t / mt);

                thron.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, a);

                yield return null;
                // Time advances three times as fast here, so the 0.3 fade-in takes 0.1 s and the
                // later 0.5 fade-out takes about 0.17 s.
                t += Time.deltaTime * 3;
            }

            yield return new WaitForSeconds(1f);

            t = 0;
            mt = 0.5f;
            while (t < mt)
            {
                float a = 1 - (1f * t / mt);

                thron.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, a);

                yield return null;
                t += Time.deltaTime * 3;
            }

            thron.SetActive(false);

            yield return new WaitForSeconds(fTimer);
        }


    }

}
