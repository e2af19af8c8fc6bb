/*
 * A 100-HP enemy that drifts along info.vDir and, on touching the player, arms itself, flashes for
 * two seconds and bursts into a ring of 36 pooled bullets, then sets its HP to 0. The scripted
 * sequence holds only TargetHomming. CheckBombBugState idles, so the only reaction comes from
 * OnTriggerEnter2D. That handler starts BombProc once, guarded by procBomb. bBombMode is the flag
 * BombProc sets to freeze the homing movement while the countdown runs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombBugCtrl : MonsterBase
{
    /// <summary>
    /// The countdown switches between sprBoom[0] and sprBoom[1], so the array needs at least two
    /// entries.
    /// </summary>
    public Sprite[] sprBoom;
    private bool bBombMode = false;
    private Coroutine procBomb = null;

    public override void Init()
    {
        info.fDefaultModeSpeed = 1.0f;
        info.fHP = info.fMaxHP = 100;

        // The pool is filled by a coroutine with 36 bullets' worth of arguments, which matches the
        // 36 shots in the burst.
        StartCoroutine(Bullets.InitAsync(36, 36, MyOriBullets[0]));

        base.Init();

        ComeAnim(StateMachine, CheckBombBugState);
    }

    public override void ActionBeforeDie()
    {
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> pair1 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // The only scripted step is TargetHomming, run for 5.0.
        KeyValuePair<MonsterPattern, ObscuredFloat> pair11 = new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 5.0f);

        pair1.Add(pair11);
        info.liSeq.Add(pair1);
    }

    protected override void ApplyData()
    {

    }

    IEnumerator CheckBombBugState()
    {
        while (true)
        {
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = (int)BigBeeDrone.eState.ST_ARC_APPERING;
        while (timer < _during)
        {
            // Once BombProc sets bBombMode, the timer keeps running but the body stops moving.
            if(!bBombMode)
                transform.position += (Vector3)(info.vDir * ((float)info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameObject obj = collision.gameObject;
        // All three conditions must hold: the state must not be -1, the other collider must be
        // tagged Player, and this object must be tagged Enemy.
        if ((info.nState != -1) && obj.CompareTag("Player") && CompareTag("Enemy"))
        {
            // procBomb is never reset, so this starts the bomb at most once per instance.
            if(procBomb == null)
                procBomb = StartCoroutine(BombProc());
        }
    }

    IEnumerator BombProc()
    {
        bBombMode = true;
        GetComponent<Animator>().SetBool("att1", true);

        yield return new WaitForSeconds(0.3f);

        // The current pattern is stopped only after the 0.3 s delay, and TargetHomming leaves
        // procCurrPattern set when it is stopped this way.
        if (procCurrPattern != null)
            StopCoroutine(procCurrPattern);

        float timer = 0.0f;
        float mtimer = 2.0f;
        float amp = 1.0f;
        float rad = 0.0f;
        float check = 0.0f;
        while (timer < mtimer)
        {
            // i is the whole number of seconds elapsed, so amp is 1 during the first second and 2
            // during the second.
            int i = (int)timer;
            amp = Mathf.Pow(2.0f, i);
            rad += Time.deltaTime * 360.0f;
            // The int cast truncates the sine toward zero, and n is compared with ±amp to pick
            // which sprite to show.
            int n = (int)(Mathf.Sin(amp * rad * Mathf.Deg2Rad));

            if (n == amp)
                transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = sprBoom[0];
            else if (n == -amp)
                transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = sprBoom[1];

            yield return null;
            timer += Time.deltaTime;
            check += Time.deltaTime;
            // check restarts at 0 every 0.5 s, so the count sound plays about four times across
            // the 2 s countdown.
            if (check >= 0.5f)
            {
                SoundManager.Instance.Play("sfx_mon_suicide_count_01");
                check = 0.0f;
            }
        }
        if (timer >= mtimer)
            info.nState = (int)BigBeeDrone.eState.ST_ARC_ATTACK;

        Bullets.AllFree();

        float degree = 10.0f;
        float radius = 0.1f;
        Vector2 pivot = transform.position;

        SoundManager.Instance.Play("sfx_mon_die_01");
        // Each of the 36 shots is spaced 10° apart, covering 0° to 350°. For example, i = 9 gives
        // 90°, which places the bullet 0.1 above the pivot with a velocity of 5.04 straight up.
        for (int i = 0; i < 36; i++)
        {
            GameObject bullet1 = Bullets.Alloc();

            float angle = degree * i;
            if (bullet1)
            {
                float x = radius * Mathf.Cos(angle * Mathf.Deg2Rad) + pivot.x;
                float y = radius * Mathf.Sin(angle * Mathf.Deg2Rad) + pivot.y;

                bullet1.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet1.GetComponent<BulletCtrl>().Owner = this.gameObject;
                bullet1.transform.position = new Vector3(x, y, 0.0f);
                bullet1.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
                bullet1.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0.0f, 0.0f, angle) * Vector3.right).normalized * 5.04f;
            }
        }
        // HP is zeroed only after all 36 bullets are placed.
        info.fHP = 0.0f;
    }
}
