/*
 * A pooled blast effect. Init hides both parts and starts Anim, which fades the circle in, shows
 * the blast and starts Check. Check stretches the blast each frame toward the first Wall or Stone
 * along transform.right. When the blast animation's time runs out, the object goes back to Pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackDragonBlastCtrl : MonsterBulletBaseCtrl
{
    public GameObject Circle, Blast;


    Coroutine procCheck;

    public override void ActionBeforeDispose()
    {        
        Pool.Free(gameObject);
    }

    public void Init()
    {
        Circle.SetActive(false);
        Blast.SetActive(false);
        StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        float timer = 0f;
        float mtimer = 0.1f;
        Circle.SetActive(true);
        SpriteRenderer sprCir = Circle.GetComponentInChildren<SpriteRenderer>();
        Color start = new Color(1f, 1f, 1f, 0f), end = new Color(1f, 1f, 1f, 1f);
        while(timer < mtimer)
        {
            // Alpha rises from 0 to 1 over 0.1 s; the assignment after the loop forces full alpha,
            // since the loop can exit with timer just below mtimer.
            sprCir.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        sprCir.color = end;
        Blast.SetActive(true);
        Blast.GetComponent<BoxCollider2D>().enabled = false;
        Blast.GetComponent<BlackDragon_Blast>().Owner = Owner;
        procCheck = StartCoroutine(Check(Blast));
        // The collider is off for the first 0.09 s and on for the rest of the current animator
        // state's length, so the blast lasts one animation cycle.
        float elemDelay = 0.09f, dur = Blast.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - elemDelay;
        yield return new WaitForSeconds(elemDelay);
        Blast.GetComponent<BoxCollider2D>().enabled = true;
        yield return new WaitForSeconds(dur);
        StopCoroutine(procCheck);
        ActionBeforeDispose();
    }

    IEnumerator Check(GameObject _blast)
    {
        Vector2 vtemp = Vector2.right;
        while(true)
        {
            vtemp = transform.right;
            
            // Only the first Wall or Stone hit within 100 units counts; with none, Find returns a
            // default hit that tests false and the scale stays unchanged.
            RaycastHit2D hit = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, vtemp, 100f)).Find(delegate (RaycastHit2D col) { return col.collider.CompareTag("Wall") || col.collider.CompareTag("Stone"); });
            if(hit) 
            {
                // A wall 12 units away gives an x scale of 2.
                float tdis = hit.distance / 6f;
                Vector3 tscale = _blast.transform.localScale;
                tscale.x = tdis;
                _blast.transform.localScale = tscale;
            }
            yield return null;
        }
    }
}
