/*
 * Plays one fireball strike from start to goal for its owner dragon. Init caches the child objects
 * and starts a chain of coroutines: Area fades in the target marker, Fire shows the "Here" cue and
 * launches Boom, CheckDispose waits out the flight and the Bang burst, and Land reports back. The
 * owner must carry a RedDragonCtrl whose cocos pool holds this object.
 */
using System.Collections;
using UnityEngine;

public class RedDragonsCoco : MonoBehaviour
{
    public GameObject owner;
    public Vector2 start;
    public Vector2 goal;
    public Vector2 dir;
    public float fTimer;
    private GameObject area;
    private GameObject boom;
    private GameObject bang;
    private GameObject here;
    private float fSpeed = 7.02f;

    public void Init()
    {
        area = transform.Find("Area").gameObject;
        boom = transform.Find("Boom").gameObject;
        here = transform.Find("Here").gameObject;
        bang = area.transform.Find("Bang").gameObject;
        area.SetActive(true);
        area.transform.position = goal;
        here.transform.position = start;
        // The damage collider stays off until the fireball arrives, so the marker cannot hurt
        // anyone during the warning.
        area.GetComponent<CircleCollider2D>().enabled = false;
        bang.SetActive(false);
        here.SetActive(false);
        StartCoroutine(Area());
    }

    private IEnumerator Area()
    {
        float timer = 0f;
        float mtimer = 1f;
        Color col = area.GetComponent<SpriteRenderer>().color;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // Marker alpha rises linearly from 0 to 0.25 over one second, for example 0.125 at
            // half a second.
            col.a = 0.25f * (timer / mtimer);
            area.GetComponent<SpriteRenderer>().color = col;
        }

        StartCoroutine(Fire());
    }

    private IEnumerator CheckDispose()
    {
        // Flight time comes from distance over speed: 14.04 units at 7.02 gives 2 s.
        float waitTime = Vector2.Distance(start, goal) / fSpeed;
        yield return new WaitForSeconds(waitTime);
        boom.SetActive(false);
        bang.SetActive(true);
        bang.GetComponent<ParticleSystem>().Play();
        area.GetComponent<CircleCollider2D>().enabled = true;
        yield return new WaitForSeconds(bang.GetComponent<ParticleSystem>().duration);
        Land();
    }

    protected virtual void Land()
    {
        // AfterCoco runs before the object is freed back to the pool.
        owner.GetComponent<RedDragonCtrl>().AfterCoco(goal);
        owner.GetComponent<RedDragonCtrl>().cocos.Free(gameObject);
    }

    private IEnumerator Fire()
    {
        here.SetActive(true);
        here.GetComponent<ParticleSystem>().Play();
        // The cue stays up 1.5 times its particle duration before Boom appears at start.
        yield return new WaitForSeconds(here.GetComponent<ParticleSystem>().duration * 1.5f);
        here.SetActive(false);
        boom.SetActive(true);
        boom.transform.position = start;
        yield return new WaitForSeconds(fTimer);
        dir = (goal - start).normalized;
        // Maps the direction to a 0–360 angle. Straight down gives Angle 90, so deg is 360 - 90 =
        // 270.
        float deg = dir.y > 0 ? Vector2.Angle(Vector2.right, dir) : 360 - Vector2.Angle(Vector2.right, dir);
        boom.transform.rotation = Quaternion.Euler(0f, 0f, deg);
        boom.GetComponent<LinearMovable>().velocity = dir * fSpeed;
        StartCoroutine(CheckDispose());
    }
}
