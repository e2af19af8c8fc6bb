/*
 * Controls one pooled hand strike. Init shows the warning sprite, and Before fades it in while the
 * hand slides from (0, 30) down to the strike point. It then lifts the hand and shows the damage
 * area, and it frees the object to its pool 3 s after enabling the collider. The trigger damages
 * only hit points whose owner has a PlayerCtrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CerberusHandAreaCtrl : MonsterBulletBaseCtrl
{
    public GameObject hand;
    public GameObject before;
    public GameObject area;
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }
    /// <summary>
    /// Resets a reused strike to the warning stage with damage off. CerberusCtrl sets Pool, Owner,
    /// hand and position before calling this.
    /// </summary>
    public void Init()
    {
        before.SetActive(true);
        area.SetActive(false);
        GetComponent<PolygonCollider2D>().enabled = false;
        // The area was just hidden, so its particles are looked up among inactive objects too.
        area.GetComponentInChildren<ParticleSystem>(true).Stop();

        StartCoroutine(Before());
    }

    IEnumerator Before()
    {
        float timer = 0f;
        float mtimer = 0.5f;
        SpriteRenderer sprBefore = before.GetComponent<SpriteRenderer>();
        Vector3 start = new Vector3(0, 30f, 0);
        Vector3 target = transform.position;

        Vector2 toPlayer = Owner.GetComponent<CerberusCtrl>().vCenterHeadDir.normalized;
        // Turns the aim into a 0 to 360 counterclockwise angle from right, since Vector2.Angle
        // alone stops at 180. For (0, -1), Angle gives 90, and y < 0 turns it into 270.
        float ang = toPlayer.y < 0 ? 360 - Vector2.Angle(Vector2.right, toPlayer) : Vector2.Angle(Vector2.right, toPlayer);
        hand.transform.rotation = Quaternion.Euler(0, 0, ang);
        transform.rotation = Quaternion.Euler(0, 0, ang);
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            sprBefore.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, timer / mtimer);
            hand.transform.position = Vector3.Lerp(start, target, timer / mtimer);
        }
        yield return new WaitForSeconds(0.5f);
        before.SetActive(false);
        // The hand rises from the strike point back to (0, 30) over 0.5 s while the area takes
        // effect.
        StartCoroutine(BackHand(target, start));
        area.SetActive(true);

        area.GetComponentInChildren<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.1f);
        // The collider turns on 0.1 s after the area appears, about 1.1 s after Init in all.
        GetComponent<PolygonCollider2D>().enabled = true;

        yield return new WaitForSeconds(3);
        ActionBeforeDispose();
    }
    IEnumerator BackHand(Vector3 _start, Vector3 _end)
    {
        float timer = 0f;
        float mtimer = 0.5f;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            hand.transform.position = Vector3.Lerp(_start, _end, timer / mtimer);
        }
        SoundManager.Instance.Play("sfx_boss_08_foot_02");
        hand.transform.position = _end;
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield") || collision.CompareTag("Player"))
        {
            return;
        }
        if (collision.CompareTag("HitPoint"))
        {
            GameObject target = collision.gameObject;
            if (target.GetComponent<HitPoint>().Owner.GetComponent<PlayerCtrl>())
            {
                target.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt, null);
            }
        }
    }
}
