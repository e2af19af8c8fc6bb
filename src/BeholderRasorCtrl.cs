/*
 * Draws a monster laser beam that flickers, then fires and sweeps around its owner before
 * returning to the pool. Init disables the collider and starts two coroutines side by side. Check
 * trims the beam each frame to the first Wall or Stone along it. Spark flickers the sprite, then
 * starts Zing or Weee, chosen by bSee, which grow the beam, enable its collider and rotate it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeholderRasorCtrl : MonsterBulletBaseCtrl
{
    Coroutine procZing;
    /// <summary>
    /// True selects Weee over Zing, and the 1.5 fallback width over 2.5 in Check.
    /// </summary>
    bool bSee;

    public override void ActionBeforeDispose()
    {
    }

    public void Init(bool _seer = false, bool _rotate = true)
    {
        transform.localScale = new Vector3(0.0f, 0.5f, 1.0f);
        GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine(Check());
        bSee = _seer;

        StartCoroutine(Spark(_rotate));
    }

    IEnumerator Spark(bool _rotate)
    {
        float deg = 0;
        float speed = 360.0f;
        float mdeg = 360.0f;
        SpriteRenderer spr = this.gameObject.GetComponentInChildren<SpriteRenderer>();


        while(deg < mdeg)
        {
            yield return null;
            // At 360 degrees per second this loop takes about one second. The absolute sine blinks
            // alpha from 0 to 1 to 0 twice: it is full at 90 degrees and gone at 180.
            deg += Time.deltaTime * speed;

            spr.color = new Color(1.0f,1.0f,1.0f,Mathf.Abs(Mathf.Sin(deg *Mathf.Deg2Rad)));
        }

        spr.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        SoundManager.Instance.Play("sfx_mon_laser_01");

        if (!bSee)
            procZing = StartCoroutine(Zing(_rotate));
        else
            procZing = StartCoroutine(Weee(_rotate));

    }

    IEnumerator Zing(bool _rotate)
    {
        GetComponent<BoxCollider2D>().enabled = true;

        float timer = 0.0f;
        float mTimer = 1.5f;

        while(timer < mTimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Owner.transform.position;
            transform.localScale = new Vector3(20.5f * (timer / mTimer), 0.5f, 1.0f);
        }

        Vector2 col = transform.right;
        // Vector2.Angle is unsigned (0 to 180), so downward headings are mirrored into 180 to 360;
        // a right vector of (0, -1) gives 360 - 90 = 270.
        float deg = (col.y < 0) ? 360 - Vector2.Angle(Vector2.right, col) : Vector2.Angle(Vector2.right, col);

        float mdeg = deg + 90.0f;
        float curdeg = deg;

        // A 90 degree sweep at 10 degrees per second lasts about nine seconds. With _rotate false,
        // the beam only follows the owner.
        while(curdeg < mdeg)
        {
            yield return null;

            curdeg += Time.deltaTime * 10.0f;


            transform.position = Owner.transform.position;
            if (_rotate)
                transform.rotation = Quaternion.Euler(0, 0, curdeg);
        }

        Pool.Free(this.gameObject);
    }

    IEnumerator Weee(bool _rotate)
    {
        GetComponent<BoxCollider2D>().enabled = true;

        float timer = 0.0f;
        float mTimer = 1.5f;

        while(timer < mTimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Owner.transform.position;
            transform.localScale = new Vector3(20.5f * (timer / mTimer), 0.5f, 1.0f);
        }

        Vector2 col = transform.right;
        float deg = (col.y < 0) ? 360 - Vector2.Angle(Vector2.right, col) : Vector2.Angle(Vector2.right, col);

        // 9999 degrees at 10 degrees per second keeps this beam alive for roughly 1000 seconds.
        float mdeg = deg + 9999.0f;
        float curdeg = deg;

        while(curdeg < mdeg)
        {
            yield return null;

            curdeg += Time.deltaTime * 10.0f;


            transform.position = Owner.transform.position;
            if (_rotate)
                transform.rotation = Quaternion.Euler(0, 0, curdeg);
        }

        Pool.Free(this.gameObject);
    }

    IEnumerator Check()
    {
        Vector2 v = Vector2.right;
        while(true)
        {
            v = transform.right;
            RaycastHit2D[] cols = Physics2D.RaycastAll(transform.position, v, 100.0f);

            RaycastHit2D hit = new List<RaycastHit2D>(cols).Find((RaycastHit2D col) => { return col.collider.CompareTag("Wall") || col.collider.CompareTag("Stone"); });
            if(hit)
            {


                // The x scale is the hit distance divided by 5.9, so a wall 11.8 units away gives
                // a scale of 2. This loop and Zing or Weee both write localScale every frame.
                float len = hit.distance/5.9f;
                Vector3 scale = transform.localScale;
                scale.x = len;
                transform.localScale = scale;
            }
            else
            {
                transform.position = Owner.transform.position;
                transform.localScale = new Vector3((bSee?1.5f:2.5f), 0.5f, 1.0f);
            }
            yield return null;
        }

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner , Owner.GetComponent<MonsterBase>().info.fAtt , ActionBeforeDispose, false);
        }else if(collision.CompareTag("Stone"))
        {
            // Unlike the other bullets, the beam never asks the stone whether to dispose; it only
            // triggers the stone's own reaction.
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }

}
