/*
 * Runs a spell-casting orc with 60 HP and a normal sequence of a 2.5 s walk toward the target,
 * then a throw. While a target is detected, CheckMcgState keeps replacing the current pattern with
 * a random Fire or RunAway. Fire winds up for 1 s, then launches an orb from a three-orb pool.
 * FromOrv then sprays rotating crosses of bullets from the orb's moving position, drawing on a
 * 60-bullet pool. Both pools are emptied before death.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class OrcMgc2Ctrl : MonsterBase
{
    /// <summary>
    /// There are 3 orbs, and each spends 5 rows × 4 = 20 bullets, so three live orbs fill the
    /// 60-bullet pool exactly.
    /// </summary>
    public ObjectPool orvs = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;
        orvs.Init(3, MyOriBullets[0]);
        Bullets.Init(60, MyOriBullets[1]);
        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // call stop smart
        foreach (Coroutine i in liUsedCoroutines)
        {
            StopCoroutine(i);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        orvs.AllFree();
        Bullets.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>> newList =
                                new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f));

        info.liSeq.Add(newList);
    }

    override protected void ApplyData()
    {
        // do nothing //
    }

    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // Each frame spent detected restarts a coin flip between Fire, allowed only while
            // walking, and RunAway, allowed only if not already running away. A throw (state 2)
            // is let finish its 1 s wind-up, and a flee its run.
            if (info.bDetected && info.nState != 2 && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // The integer overload excludes the upper bound, so this yields only 0 or 1.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        // Fire starts only from walking. After a throw nState is 0, so case 0 does
                        // nothing until TargetHomming or RunAway sets 1 again, and the pattern
                        // stays empty meanwhile.
                        if (info.nState == 1)
                        {
                            procCurrPattern = StartCoroutine(Fire(1.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                    default:
                        break;
                }
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;
        info.nState = 1;// walk

        while (timer < _during)
        {
            transform.position
                = transform.position + ((Vector3)(info.vDir * info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;

            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;
            info.bRunAway = true;
            info.nState = 1;// walk

            while (timer < _during)
            {
                transform.position
                    = transform.position + ((Vector3)(-info.vDir * info.fRunSpeed) * Time.deltaTime);
                timer += Time.deltaTime;

                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When no attack is allowed, it waits one frame and clears the pattern.
        if (IsAttackableState() == false)
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(1.0f);
            GetComponent<Animator>().SetBool("att", false);
            {
                Target = null;
                GameObject newBullet = orvs.Alloc();
                if (newBullet)
                {
                    newBullet.GetComponent<OrcsOrv>().Pool = orvs;
                    newBullet.GetComponent<OrcsOrv>().Owner = gameObject;
                    newBullet.transform.position = transform.position;
                    // The orb flies at 5.04 units per second along the direction read at the end
                    // of the wind-up.
                    newBullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
                    SoundManager.Instance.Play("sfx_mon_spin_01");
                    SoundManager.Instance.Play("sfx_mon_attack_one_02");

                    // FromOrv is not held in procCurrPattern, so the spray keeps going when
                    // CheckMcgState stops the pattern.
                    StartCoroutine(FromOrv(newBullet));
                }
                Target = GameObject.FindGameObjectWithTag("Player");
            }
            info.nState = 0;
        }
        procCurrPattern = null;
    }

    IEnumerator FromOrv(GameObject _orv)
    {
        int nSCount = 4;
        int row = 5;

        // Integer division gives 90° between the four bullets of a row.
        float slice = 360 / nSCount;
        float rot = 0;
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        WaitForSeconds ratio = new WaitForSeconds(0.05f);

        for (int j = 0; j < row; j++)
        {
            for (int i = 0; i < nSCount; i++)
            {
                float deg = slice * i;

                GameObject newBullet = Bullets.Alloc();
                // Each row turns by j × 90 / 5 = 18°. Row 0 fires at 0, 90, 180 and 270; row 1 at
                // 18, 108, 198 and 288.
                Quaternion q = Quaternion.Euler(0, 0, deg + j * slice / (float)row);

                if (newBullet)
                {
                    {
                        newBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                        newBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        // Bullets spawn at the orb's current position, so later rows trail the
                        // moving orb.
                        newBullet.transform.position = _orv.transform.position;
                        newBullet.transform.rotation = q;
                        newBullet.GetComponent<LinearMovable>().velocity = (q * Vector2.right).normalized * 3.54f;
                    }

                }
                // The orb's rotation steps by 72° per bullet, which over 20 bullets comes to
                // 1440°.
                _orv.transform.rotation = Quaternion.Euler(0, 0, rot);
                yield return ratio;
                rot += 72;
            }
            // Total spray time is 20 × 0.05 + 5 × 0.1 = 1.5 s.
            yield return wait;
        }
    }
}
