/*
 * Runs a charging orc with 80 HP and speed 2, whose sequence is a 1.5 s walk toward the player
 * followed by a charge. The overridden per-frame check aims at the player and turns to face it. It
 * stops movement while the player has no HP, tracks distance to the pet, and calls Death once HP
 * reaches zero. CheckChpState starts RunAway whenever a target is detected and no charge is under
 * way. Fire winds up with the charge UI, then dashes. Hitting a Wall or Stone during the dash
 * resets the same flags Fire would reset and switches to a 1 s walk. The flags bCharged, bHumming,
 * nState and fRunSpeed are shared by all of these.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class OrcChpCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 2;
        info.fHP = info.fMaxHP = 80;
        base.Init();

        ComeAnim(StateMachine, CheckChpState);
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

    protected override void MakeMonstersSequence()
    {
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>> newList =
                                new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(newList);
    }

    override protected void ApplyData()
    {
        // do nothing //
    }

    /// <summary>
    /// This is the child "ChargeUI", looked up and initialised on the first StateMachine call.
    /// </summary>
    GameObject ui;
    override protected IEnumerator CheckMonsterBaseState()
    {
        // The pet is looked up once here and searched for again each frame while it is still
        // missing.
        GameObject Pet = GameObject.FindGameObjectWithTag("Pet");
        while (true)
        {
            // The distance is reset every frame, so it stays at 9999 whenever there is no target.
            fDistance = 9999;
            if (Target == null) { Target = AppData.FindPlayer(); }
            if (Pet == null)
            {
                Pet = GameObject.FindGameObjectWithTag("Pet");
            }
            
            // Unity's object truth test also treats a destroyed player as missing.
            if ( Target && 0 < info.fHP )
            {
                // A dead player zeroes fRunSpeed, which stops the homing walk. Clearing bHumming
                // also stops the turning below.
                if ( Target.GetComponent<PlayerCtrl>().info.fHP <= 0 )
                {
                    // player dead
                    info.bHumming = false;
                    info.fRunSpeed = 0;
                }
                else
                {
                    info.bHumming = true;
                    // This runs every frame, including during Fire's wind-up. Fire's fRunSpeed = 0
                    // is therefore overwritten before the dash velocity is computed.
                    info.fRunSpeed = info.fDefaultModeSpeed;
                }
                
                info.vDir
                    = (Target.transform.position - transform.position).normalized;
                fDistance = Vector2.Distance(Target.transform.position,
                    transform.position);
                if(Pet != null)
                {
                    fDistance_From_Pet = Vector2.Distance(Pet.transform.position,
                        transform.position);
                }

                float zdeg = 0;

                // rotation //
                if (0 < info.vDir.y)
                {
                    // Vector2.Angle returns an unsigned 0–180 value, so downward directions are
                    // mirrored to get the full circle. For example, vDir (0, -1) gives 90, which
                    // becomes 270.
                    zdeg = Vector2.Angle(Vector2.right, info.vDir);
                }
                else
                {
                    zdeg = 360 - Vector2.Angle(Vector2.right, info.vDir);
                }

                // The heading is frozen while charging, while not humming, or while frozen, so a
                // dash keeps the direction it started with.
                if (!info.bCharged && info.bHumming
                    && GetStatusAilments().infoFreeze.nState == 0)
                {
                    transform.rotation = Quaternion.Euler(0, 0, zdeg);
                }
            }

            // This check sits outside the target block, so death still happens with no player
            // found, and the break ends the loop.
            if (info.fHP <= 0)
            {
                Death();
                break;
            }

            yield return null;
        }
    }

    override protected IEnumerator StateMachine()
    {
        // This requires a child named "ChargeUI". The lookup runs once, before handing back the
        // base state machine.
        if (ui == null)
        {
            ui = transform.Find("ChargeUI").gameObject;
            ui.GetComponent<ChargeUIAnim>().Init();
        }
        return base.StateMachine();
    }

    IEnumerator CheckChpState()
    {
        while (true)
        {
            // RunAway sets bRunAway before its first yield, so later frames skip this branch until
            // the run ends. Charging blocks it entirely.
            if (info.bDetected && !info.bRunAway
                && !info.bCharged)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                procCurrPattern = StartCoroutine(RunAway(2.5f));
            }

            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;
        // Starting a walk clears any leftover charge flag, including after a wall hit.
        info.bCharged = false;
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
        // During an attack (state 2) the run is skipped, but the flags are still reset.
        if (info.bDetected && info.nState != 2)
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
        // stop //
        gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;
        // Setting bCharged blocks CheckChpState's RunAway and freezes rotation. The fire direction
        // is taken before the wind-up.
        info.bCharged = true;
        info.bHumming = false;
        Vector2 firedir = info.vDir;

        info.fRunSpeed = 0;

        // ui activated //
        if(ui)
        {
            if(Target != null)
            {
                // The UI receives three times the current distance to the player.
                ui.GetComponent<ChargeUIAnim>().fDist = Vector2.Distance(transform.position,
                Target.transform.position) * 3;
            }
            ui.GetComponent<ChargeUIAnim>().Fire();
            yield return new WaitForSeconds(1f);
        }

        // fRunSpeed here is whatever the per-frame check has restored during the 1 s wait. With a
        // living player that is 2, giving firedir × 2 × 4.5 = speed 9. With a dead player it is 0.
        Vector2 newVel = (firedir * info.fRunSpeed) * 4.5f;
        info.nState = 2;// att state
        GetComponent<Animator>().SetBool("att", true);
        transform.Find("ShaSha").gameObject.SetActive(true);
        // The particle rotation is in radians and mirrors the monster's z angle.
        transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().startRotation = -transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
        // A drag of 0.5 slows the dash over its 1 s before everything is reset below.
        gameObject.GetComponent<LinearMovable>().drag = 0.5f;
        gameObject.GetComponent<LinearMovable>().velocity = newVel;

        SoundManager.Instance.Play("sfx_mon_dash_01");
        SoundManager.Instance.Play("sfx_mon_scratch_01");

        yield return new WaitForSeconds(1f);

        info.bCharged = false;
        info.bHumming = true;
        gameObject.GetComponent<LinearMovable>().drag = 0;
        gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;
        info.nState = 1;
        info.fRunSpeed = info.fDefaultModeSpeed;
        transform.Find("ShaSha").gameObject.SetActive(false);
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    // wall with sha-sha then...
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A wall or stone ends a charge early. The reset matches the end of Fire, and stopping
        // Fire keeps its own reset from running later.
        if(collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            if(info.bCharged)
            {
                info.bCharged = false;
                info.bHumming = true;
                gameObject.GetComponent<LinearMovable>().drag = 0;
                gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;
                info.nState = 1;
                info.fRunSpeed = info.fDefaultModeSpeed;
                transform.Find("ShaSha").gameObject.SetActive(false);
                GetComponent<Animator>().SetBool("att", false);

                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(TargetHomming(1f));
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Applies the same early end of a charge when the hit arrives as a 3D collision.
        if (collision.collider.CompareTag("Wall") || collision.collider.CompareTag("Stone"))
        {
            if (info.bCharged)
            {
                info.bCharged = false;
                info.bHumming = true;
                gameObject.GetComponent<LinearMovable>().drag = 0;
                gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;
                info.nState = 1;
                info.fRunSpeed = info.fDefaultModeSpeed;
                transform.Find("ShaSha").gameObject.SetActive(false);
                GetComponent<Animator>().SetBool("att", false);

                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(TargetHomming(1f));
            }
        }
    }
}
