/*
 * Drives one pooled meteor. Init restarts the Check coroutine, which shrinks the "road" child's
 * width and then drops the "par" child downward at a random speed. Del and ActionBeforeDispose
 * both hand the object back to Pool.
 */
using System.Collections;
using UnityEngine;

public class RedDragonMeteoCtrl : MonsterBulletBaseCtrl
{
    private Coroutine procMe;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        // Stopping first keeps a reused instance from running two Check loops at once.
        if (procMe != null)
        {
            StopCoroutine(procMe);
            procMe = null;
        }

        if (procMe == null)
        {
            procMe = StartCoroutine(Check());
        }
    }

    private IEnumerator Check()
    {
        GameObject road = transform.Find("road").gameObject;
        GameObject par = transform.Find("par").gameObject;
        float timer = 0f;
        float mtimer = 0.25f;
        road.transform.localScale = new Vector3(3f, 2f, 1f);
        par.transform.localPosition = Vector3.zero;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // Width goes from 3 toward 2 over 0.25 s (2.5 at timer 0.125), then snaps to 0 below.
            road.transform.localScale = new Vector3(3f - timer / mtimer, 2f, 1f);
        }

        road.transform.localScale = new Vector3(0f, 2f, 1f);

        if (par)
        {
            // Speed is drawn between 9.36 and 15.12 units per second.
            par.GetComponent<LinearMovable>().velocity = Vector2.down * Random.Range(9.36f, 15.12f);
        }
    }

    public void Del()
    {
        Pool.Free(gameObject);
    }
}
