/*
 * Keeps two child sprites, "spr" and "spr (1)", jittering by the same random offset every frame.
 * The offset is never reset, so the pair drifts together until the coroutine is stopped. Init
 * restarts the loop and stops any earlier one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonBulletPositionCtrl : MonoBehaviour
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
        GameObject gSpr = transform.Find("spr").gameObject;
        GameObject gSpr2 = transform.Find("spr (1)").gameObject;
        while (true)
        {
            float fAngle = Random.Range(0.0f, 360.0f);
            float fx = Mathf.Cos(fAngle * Mathf.Deg2Rad);
            float fy = Mathf.Sin(fAngle * Mathf.Deg2Rad);
            // Each axis moves at most deltaTime per frame, which is about one unit per second, in
            // a random direction and with a random signed radius.
            float fRadieusX = Random.Range(-1.0f, 1.0f) * Time.deltaTime;
            float fRadieusY = Random.Range(-1.0f, 1.0f) * Time.deltaTime;
            Vector3 vP = new Vector3(fx * fRadieusX, fy * fRadieusY, 0.0f);
            gSpr.transform.localPosition += vP;
            gSpr2.transform.localPosition += vP;
            yield return null;
        }
    }
}
