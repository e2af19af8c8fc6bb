/*
 * Runs a rock spirit that keeps a ring of eight stones orbiting it and fires them outward.
 * liCircle has one slot per stone. CreateCircle fills the slots, Track moves the filled slots
 * around the spirit, and Fire launches the stones and empties the slots. CheckMcgState rebuilds
 * the ring once every slot is empty and no pooled stone is in use, and it launches the ring when
 * nState reaches 4 and all slots are filled. The listed sequence holds only TargetHomming.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RockSpiritCtrl : MonsterBase
{
    /// <summary>
    /// Starts with eight null entries so slots 0 to 7 can be indexed right away.
    /// </summary>
    private List<GameObject> liCircle = new List<GameObject>(new GameObject[8]);

    public override void Init()
    {
        info.fDefaultModeSpeed = new ObscuredFloat(0.65f);
        info.fHP = info.fMaxHP = new ObscuredFloat(60f);
        // Eight pooled stones, one per ring slot.
        Bullets.Init(8, MyOriBullets[0]);
        base.Init();
        ComeAnim(() => StateMachine(), () => CheckMcgState());
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine cor in liUsedCoroutines)
        {
            StopCoroutine(cor);
        }

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> seq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        this.info.liSeq.Add((List<KeyValuePair<MonsterPattern, ObscuredFloat>>)seq);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckMcgState()
    {
        while (true)
        {
            List<GameObject> disposeCheck =
                liCircle.FindAll(delegate(GameObject obj) { return obj == null; });

            // A new ring is built only when every slot is empty and every launched stone is back
            // in the pool, so a single build fills all 8 slots.
            if (disposeCheck.Count == liCircle.Count && Bullets.GetUsingCount() == 0)
            {
                // When the pool yields a stone, CreateCircle fills slot 0 before its first wait,
                // so the next frame's check no longer sees every slot empty.
                StartCoroutine(CreateCircle());
            }

            // nState is reset to 1 after this check, whether or not the ring was full enough to
            // fire.
            if (info.nState == 4)
            {
                List<GameObject> releaseCheck = liCircle.FindAll(delegate(GameObject obj) { return obj != null; });

                if (releaseCheck.Count >= liCircle.Count)
                {
                    if (procCurrPattern != null)
                    {
                        StopCoroutine(procCurrPattern);
                    }

                    procCurrPattern = StartCoroutine(Fire(2.5f));
                }

                info.nState = 1;
            }

            if ((float)info.fHP <= 0)
            {
                // Runs every frame once fHP is at or below zero, releasing all stones.
                Bullets.AllFree();
            }

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed) * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    private IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0f;
            info.bRunAway = true;
            info.nState = 1;

            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed) * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator>().SetBool("att", true);
            Vector3 center = transform.position;
            SoundManager.Instance.Play("sfx_mon_attack_one_01");

            for (int i = 0; i < 8; i++)
            {
                GameObject cir = liCircle[i];

                if ((bool)cir)
                {
                    // Each stone flies straight out from where the spirit stood when Fire began.
                    Vector2 vDir = (cir.transform.position - center).normalized;
                    // bHitMode marks a launched stone, while ring stones are created with it
                    // false.
                    cir.GetComponent<RockBulletCtrl>().bHitMode = true;
                    cir.GetComponent<LinearMovable>().velocity = (Vector2)vDir * 5.04f;
                    // Emptying the slot stops Track from moving this stone and lets the ring be
                    // rebuilt once the stone is back in the pool.
                    liCircle[i] = null;
                }
            }

            // The attack pose lasts 0.3 s.
            yield return new WaitForSeconds(0.3f);
            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }

    private IEnumerator CreateCircle()
    {
        float slice = 45f;
        Vector3 center = transform.position;

        for (int i = 0; i < 8; i++)
        {
            // Stones sit at 45-degree steps on a unit circle. i = 2 gives deg 90 and offset (0,
            // 1).
            float deg = slice * i;
            float x = 1 * Mathf.Cos(deg * Mathf.Deg2Rad);
            float y = 1 * Mathf.Sin(deg * Mathf.Deg2Rad);
            Vector3 myrot = new Vector3(x, y, 0f);
            GameObject bullet = Bullets.Alloc();

            if ((bool)bullet)
            {
                bullet.GetComponent<RockBulletCtrl>().Owner = gameObject;
                bullet.GetComponent<RockBulletCtrl>().Pool = Bullets;
                bullet.GetComponent<RockBulletCtrl>().bHitMode = false;
                bullet.transform.position = center + myrot;
                bullet.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                liCircle[i] = bullet;
            }

            yield return new WaitForSeconds(0.1f);
            // Center is refreshed after each 0.1 s wait, so each new stone is placed around the
            // spirit's current position. A full ring takes 0.8 s.
            center = transform.position;
        }

        // Started by name so that stopping by name ends the earlier Track.
        StopCoroutine("Track");
        StartCoroutine("Track");
    }

    private IEnumerator Track()
    {
        float deg = 0f;
        Vector3[] circle = new[]
        {
            Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
        };

        for (int i = 0; i < 8; i++)
        {
            float deg2 = 360f / 8f * i;
            float x = 1 * Mathf.Cos(deg2 * Mathf.Deg2Rad);
            float y = 1 * Mathf.Sin(deg2 * Mathf.Deg2Rad);
            circle[i] = new Vector3(x, y, 0f);
        }

        while (true)
        {
            for (int i = 0; i < 8; i++)
            {
                float vx = Mathf.Cos(deg * Mathf.Deg2Rad);
                float vy = Mathf.Sin(deg * Mathf.Deg2Rad);
                // Rotates each base offset by deg in 2D. At deg 90, offset (1, 0) becomes (0, 1).
                Vector3 rot = new Vector3(vx * circle[i].x - vy * circle[i].y, vy * circle[i].x + vx * circle[i].y, 0f);

                if (liCircle[i] != null)
                {
                    liCircle[i].transform.position = transform.position + rot;
                }
            }

            yield return null;
            // Advances 180 degrees per second, one full orbit every 2 s.
            deg += Time.deltaTime * 180;
        }
    }
}
