using System.Collections;
using UnityEngine;

/// <summary>
/// The goblin lord's coco ball (GoblinRoadCtrl.FireCocoball): like the red dragon's fire bomb, the
/// target area fades in at goal, a marker flashes at start, the ball waits fTimer, flies and bursts
/// at goal. It derives from RedDragonsCoco so the area's RedDragonsCocoArea finds owner here.
/// </summary>
public class GBLRoadsCoco : RedDragonsCoco
{
    private GameObject area;
    private GameObject boom;
    private GameObject bang;
    private GameObject here;
    private float fSpeed = 7.02f;

    public new void Init()
    {
        area = transform.Find("Area").gameObject;
        boom = transform.Find("Boom").gameObject;
        here = transform.Find("Here").gameObject;
        bang = area.transform.Find("Bang").gameObject;
        area.SetActive(true);
        area.transform.position = goal;
        here.transform.position = start;
        // The area hurts only once the ball has landed.
        area.GetComponent<CircleCollider2D>().enabled = false;
        bang.SetActive(false);
        here.SetActive(false);
        boom.SetActive(false);
        StartCoroutine(Proc());
    }

    private IEnumerator Proc()
    {
        float timer = 0f;
        Color col = area.GetComponent<SpriteRenderer>().color;
        while (timer < 1f)
        {
            yield return null;
            timer += Time.deltaTime;
            col.a = 0.25f * timer;
            area.GetComponent<SpriteRenderer>().color = col;
        }

        here.SetActive(true);
        here.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(here.GetComponent<ParticleSystem>().duration * 1.5f);
        here.SetActive(false);

        boom.SetActive(true);
        boom.transform.position = start;
        yield return new WaitForSeconds(fTimer);

        dir = (goal - start).normalized;
        float deg = dir.y > 0 ? Vector2.Angle(Vector2.right, dir) : 360 - Vector2.Angle(Vector2.right, dir);
        boom.transform.rotation = Quaternion.Euler(0f, 0f, deg);
        boom.GetComponent<LinearMovable>().velocity = dir * fSpeed;
        yield return new WaitForSeconds(Vector2.Distance(start, goal) / fSpeed);

        boom.SetActive(false);
        bang.SetActive(true);
        bang.GetComponent<ParticleSystem>().Play();
        area.GetComponent<CircleCollider2D>().enabled = true;
        yield return new WaitForSeconds(bang.GetComponent<ParticleSystem>().duration);
        // Back into the lord's cocos pool, which FireCocoball frees before each volley.
        owner.GetComponent<GoblinRoadCtrl>().cocos.Free(gameObject);
    }
}
