/*
 * Boss monster that walks toward its target and alternates two bullet attacks, drawing bullets
 * from three object pools that are filled in Init. MakeMonstersSequence registers one sequence of
 * four patterns: move, cluster burst, move, then spin attack. Each pattern coroutine sets
 * info.nState (1 while moving, 2 while attacking) and info.bHumming, and sets procCurrPattern to
 * null when it ends. The attack patterns start helper coroutines (Boom, RingAtt, Spin) that keep
 * running on their own after the pattern that started them moves on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
public class MinotaursKingCtrl : MonsterBase
{
    /// <summary>
    /// Bullet2s supplies RingAtt's rings and Bullet3s supplies BulletAtt's clusters; SpinBullets
    /// uses the inherited Bullets pool.
    /// </summary>
    private ObjectPool Bullet2s = new ObjectPool();
    private ObjectPool Bullet3s = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 60;

        // Sizes match the volleys: 54 = 9 volleys × 6 bullets in SpinBullets, 72 = 2 rings × 36 in
        // RingAtt and also 9 clusters × 8 in BulletAtt.
        Bullets.Init(54, MyOriBullets[0], null);
        Bullet2s.Init(54 + 18, MyOriBullets[1], null);
        Bullet3s.Init(54 + 18, MyOriBullets[2], null);

        base.Init();

        ComeAnim(new System.Func<IEnumerator>[] { StateMachine, CheckWrrState });

        SoundManager.Instance.Play("sfx_boss_middle_09");
    }

    public override void CancelAllState()
    {
        CancelCurrentState();


        // Every coroutine tracked in liUsedCoroutines is stopped, and the list is then emptied so
        // that later calls do not stop them again.
        foreach (Coroutine c in liUsedCoroutines)
            StopCoroutine(c);

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        // The list order is the order the patterns run in.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> psq0 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        psq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        psq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(BulletAtt, 6.5f));
        psq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        psq0.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(SpinBullets, 5.5f));
        info.liSeq.Add(psq0);
    }

    protected override void ApplyData()
    {

    }

    /// <summary>
    /// Does nothing but yield once per frame, so it runs until it is stopped.
    /// </summary>
    private IEnumerator CheckWrrState()
    {
        while (true)
        {
            yield return null;
        }
    }

    #region Patterns

    // 타겟 향해
    private IEnumerator TargetHomming(float _during)
    {
        // Moves along info.vDir at fRunSpeed units per second until _during seconds have passed.
        float timer = 0;

        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)info.vDir * (float)(info.fRunSpeed) * Time.deltaTime;
            timer += Time.deltaTime;

            yield return null;
        }

        procCurrPattern = null;
    }

    /// <summary>
    /// After a 0.5 s wind-up it fires 9 clusters 0.25 s apart, which is about 2.75 s in all.
    /// </summary>
    private IEnumerator BulletAtt(float _during)
    {
        info.bHumming = false;
        info.nState = 2;

        GetComponent<Animator>().SetBool("att", true);

        yield return new WaitForSeconds(0.5f);

        GetComponent<Animator>().SetBool("att", false);

        Vector2 dir = info.vDir.normalized;
        float slice = 45;
        for (int j = 0; j < 9; ++j)
        {
            // Each cluster gets its own heading, rotated at random up to 60° either way from
            // info.vDir.
            float randdeg = Random.Range(-60.0f, 60.0f);
            Vector2 dir2 = (Quaternion.Euler(0.0f, 0.0f, randdeg) * dir).normalized;
            List<GameObject> shape = new List<GameObject>();

            //Shape 생성
            for (int i = 0; i < 8; ++i)
            {
                // The 8 bullets sit 45° apart on a circle of radius 0.25. For example, i = 2 gives
                // 90°, so the offset is (0, 0.25).
                float _tdeg = slice * i;
                float cdeg = Mathf.Cos(_tdeg * Mathf.Deg2Rad);
                float sdeg = Mathf.Sin(_tdeg * Mathf.Deg2Rad);
                Vector2 createpos = (Vector2)transform.position + (new Vector2(cdeg, sdeg) * 0.25f);

                var obj = Bullet3s.Alloc();
                // Alloc can return null when the pool is used up. The cluster then has fewer than
                // 8 bullets and is not added to.
                if (obj != null)
                {
                    obj.GetComponent<BulletCtrl>().Pool = Bullet3s;
                    obj.GetComponent<BulletCtrl>().Owner = gameObject;

                    obj.transform.position = createpos;
                    obj.transform.rotation = transform.rotation;
                    obj.GetComponent<LinearMovable>().velocity = dir2 * 5.04f;
                    shape.Add(obj);
                }
            }

            // Boom waits on its own, so later clusters spawn while earlier ones are still flying
            // as a group.
            StartCoroutine(Boom(shape, dir2));
            yield return new WaitForSeconds(0.25f);
        }

        yield return null;

        info.bHumming = true;
        info.nState = 1;

        procCurrPattern = null;
    }
    private IEnumerator SpinBullets(float _during)
    {
        info.bHumming = false;
        info.nState = 2;

        // Every bullet from this pool is returned before new ones are fired.
        Bullets.AllFree();
        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(1);

        float degres = 1;
        float tslice = 0.1f;

        // Spin runs for 1.7 s while RingAtt and the volleys below run at the same time.
        StartCoroutine(Spin(degres + 0.7f));

        float slice = 60;
        float deg = 0;
        float add = 0;
        StartCoroutine(RingAtt());

        for (int i = 0; i < 9; ++i)
        {
            SoundManager.Instance.Play("sfx_mon_attack_dia_02");

            for (int j = 0; j < 6; ++j)
            {
                Vector2 createobject = transform.position;
                // Each volley has 6 bullets 60° apart, and each new volley is turned 15° further.
                // Volley 0 fires at 0°, 60°, …; volley 1 at 15°, 75°, …; volley 8 starts at 120°.
                deg = slice * j + add;

                Quaternion rot = Quaternion.Euler(0.0f, 0.0f, deg);
                Vector2 dir = (rot * Vector2.right).normalized;
                // Bullets spawn 1.25 units out from the centre.
                Vector2 createpos = createobject + (dir * 1.25f);

                var obj = Bullets.Alloc();
                if (obj != null)
                {
                    obj.GetComponent<BulletCtrl>().Pool = Bullets;
                    obj.GetComponent<BulletCtrl>().Owner = gameObject;

                    obj.transform.position = createpos;
                    obj.transform.rotation = rot;
                    obj.GetComponent<LinearMovable>().velocity = dir * 6.04f;
                }
            }
            add += 15;

            yield return new WaitForSeconds(tslice);
        }

        GetComponent<Animator>().SetBool("att2", false);

        yield return null;

        info.bHumming = true;
        info.nState = 1;

        procCurrPattern = null;
    }
    #endregion
    /// <summary>
    /// After 0.75 s it fires two full rings, 0.25 s apart, of 36 bullets each, one every 10°, at
    /// speed 6.6.
    /// </summary>
    private IEnumerator RingAtt()
    {
        yield return new WaitForSeconds(0.75f);

        SoundManager.Instance.Play("sfx_boss_06_ling_01");
        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 36; ++j)
            {
                var obj = Bullet2s.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Owner = gameObject;
                    obj.GetComponent<BulletCtrl>().Pool = Bullet2s;
                    obj.transform.position = transform.position;
                    obj.transform.rotation = Quaternion.Euler(0, 0, 10 * j);
                    obj.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, 10 * j) * Vector2.right) * 6.6f;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    #region 궁극기
    /// <summary>
    /// Turns the body at 180° per second. Over 1.7 s that comes to about 306°.
    /// </summary>
    private IEnumerator Spin(float _mtimer)
    {
        float timer = 0;
        float spinspeed = 180;
        float deg = 0;
        while (timer < _mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            deg += spinspeed * Time.deltaTime;

            transform.rotation = Quaternion.Euler(0, 0, deg);
        }
    }
    /// <summary>
    /// After one second it fans out a cluster: bullet i gets _dir turned by 45°·i, so 8 bullets
    /// cover the whole circle.
    /// </summary>
    private IEnumerator Boom(List<GameObject> _shape, Vector2 _dir)
    {
        yield return new WaitForSeconds(1.0f);
        float deg = 45;
        for (int i = 0; i < _shape.Count; ++i)
        {
            GameObject obj = _shape[i];
            // Inactive bullets are left as they are.
            if (obj.activeSelf)
            {
                obj.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg * i) * _dir) * 6.04f;
            }
        }
    }
    #endregion
}
