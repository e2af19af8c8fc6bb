/*
 * Shows a critical-hit label above its parent object. Fire runs two coroutines side by side. One
 * keeps the label facing the main camera, 0.5 units above the parent, every frame. The other pops
 * the scale up and lets it settle, then deactivates the object, which also ends the billboard
 * loop.
 */
using System.Collections;
using UnityEngine;

public class CriticalFontCtrl : MonoBehaviour
{
    Coroutine procBill;
    Coroutine procAnim;

    public void Fire()
    {
        // Stopping any running pair first means a repeated Fire restarts the effect instead of
        // stacking a second set of coroutines.
        if (procBill != null)
            StopCoroutine(procBill);

        if (procAnim != null)
            StopCoroutine(procAnim);

        procBill = StartCoroutine(Billboard());
        procAnim = StartCoroutine(Anim());
    }

    IEnumerator Billboard()
    {
        var Owner = transform.parent.gameObject;
        var cam = Camera.main;
        while (true)
        {
            transform.rotation = cam.transform.rotation;
            transform.position = Owner.transform.position + new Vector3(0, 0.5f, 0);
            yield return null;
        }
    }

    IEnumerator Anim()
    {
        float timer = 0f;
        float mtimer = 0.1f;

        Vector3 start = new Vector3(0, 0, 1.0f);
        Vector3 mid = new Vector3(1.5f, 1.5f, 1.0f);
        Vector3 end = new Vector3(2.15f, 2.15f, 1);

        // The first 0.1 s grows x and y from 0 to 2.15, and the next 0.1 s shrinks them to 1.5. Z
        // stays at 1 throughout.
        while (timer < mtimer)
        {
            transform.localScale = Vector3.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        timer = 0f;
        mtimer = 0.1f;

        while (timer < mtimer)
        {
            transform.localScale = Vector3.Lerp(end, mid, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        // The last loop frame stops short of t = 1, so the scale is set exactly to its resting
        // size here.
        transform.localScale = mid;

        gameObject.SetActive(false);
    }
}
