/*
 * A zombie monster with 20 HP that homes briefly and then throws its hook. Its detection loop
 * restarts ThrowHook on every frame in which it is moving and not already mid-throw. ThrowHook
 * shows a charge warning and resets the "Weapon" child's hook. It then opens the hook collider for
 * a short window while the att4 animation plays. The public Hooking, Attacking and StopState
 * methods clear the att animator flags and replace the running pattern. BerserkersHook uses these
 * to bring the zombie back after a grab.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using static MonsterBase;

public class BerserkerZombieCtrl : MonsterBase
{
    /// <summary>
    /// The "ChargeUI" child, found once and then kept for warnings.
    /// </summary>
    GameObject ui = null;

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 20;
        base.Init();
		
        ComeAnim(StateMachine, CheckWrrState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (var p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        liUsedCoroutines.Clear();
    }

    // 초기화되고 시작되는 첫 시퀀스패턴 정의
    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liFirst = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        liFirst.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
        liFirst.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(ThrowHook), 4.5f));
        info.liSeq.Add(liFirst);
    }

    protected override void ApplyData()
    {
        
    }

    protected override System.Collections.IEnumerator StateMachine()
    {
		// The UI is looked up and given Init only on the first state-machine start; later starts
		// reuse it.
		if (ui == null)
		{
            ui = transform.Find("ChargeUI").gameObject;
            ui.GetComponent<ChargeUIAnim>().Init();
        }
        // The base enumerator is handed back, so the caller runs the base state machine after this
        // setup.
        return base.StateMachine();
    }

    System.Collections.IEnumerator CheckWrrState()
    {
        while (true)
        {
            // A throw under way (bCharged) is left to finish.
            if (info.bDetected && !info.bCharged)
			{
				// A throw is started only from the moving state; any running pattern such as
				// homing is stopped first.
				if (info.nState == MOVINGSTATE)
				{
					if (procCurrPattern != null)
					{
                        StopCoroutine(procCurrPattern);
                        procCurrPattern = null;
                    }
                    procCurrPattern = StartCoroutine(ThrowHook(4.5f));
                }
            }
            yield return null;
        }
    }

    System.Collections.IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;

        info.nState = MOVINGSTATE;
        // Homing clears any leftover charge flag, so the detection loop can start a new throw.
        info.bCharged = false;
        info.bHumming = true;

        while (timer < _during)
        {
            if(info.bHumming)
                transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    System.Collections.IEnumerator Attack(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = ATTACKABLESTATE;

			GetComponent<Animator>().SetBool("att2", true);

            // The att2 flag is held for 0.41 seconds, then the zombie goes back to moving.
            yield return new WaitForSeconds(0.41f);
            GetComponent<Animator>().SetBool("att2", false);

            info.nState = MOVINGSTATE;
        }
        procCurrPattern = null;
    }

    System.Collections.IEnumerator Caution()
    {
        if (ui)
        {
			if (Target != null)
            {
                // The warning length is 1.5 times the distance to the target, for example 2 units
                // gives an fDist of 3.
                ui.GetComponent<ChargeUIAnim>().fDist = Vector2.Distance(transform.position, Target.transform.position) * 1.5f;
            }
            ui.GetComponent<ChargeUIAnim>().Fire();
            yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return null;
        }
    }

    System.Collections.IEnumerator ThrowHook(float _during)
    {
        if(!IsAttackableState())
		{
            yield return null;
            procCurrPattern = null;
        }
        else
		{
            // It stays in the moving state during the wind-up; bCharged keeps CheckWrrState from
            // restarting the throw.
            info.nState = MOVINGSTATE;
            GameObject hook = transform.Find("Weapon").gameObject;
            info.bCharged = true;
            info.bHumming = false;

            // Caution runs on its own and is not stored in procCurrPattern, so stopping the
            // pattern does not stop the warning.
            StartCoroutine(Caution());
            yield return new WaitForSeconds(1.0f);
            hook.GetComponent<BerserkersHook>().Init();
            // The collider stays off through the wind-up so the hook cannot grab early.
            hook.GetComponent<CircleCollider2D>().enabled = false;

            GetComponent<Animator>().SetBool("att4", true);
            yield return new WaitForSeconds(0.35f);

            SoundManager.Instance.Play("sfx_mon_attack_chain_01");

            // The hook can hit only in the 0.03 seconds between turning the collider on and off
            // again.
            info.nState = ATTACKABLESTATE;
            hook.GetComponent<CircleCollider2D>().enabled = true;
            yield return new WaitForSeconds(0.03f);

            info.nState = MOVINGSTATE;
            hook.GetComponent<CircleCollider2D>().enabled = false;

            SoundManager.Instance.Play("sfx_mon_attack_chain_01");
            yield return new WaitForSeconds(0.57f);

            GetComponent<Animator>().SetBool("att4", false);

            // The whole throw takes about 1 + 0.35 + 0.03 + 0.57 + 0.5 = 2.45 seconds before
            // bCharged is cleared.
            yield return new WaitForSeconds(0.5f);

            info.bCharged = false;
            info.bHumming = true;

            procCurrPattern = null;
        }
    }

    System.Collections.IEnumerator BackHook(float _during)
    {
        info.nState = ATTACKABLESTATE;
        info.bHumming = false;

        GetComponent<Animator>().SetBool("att3", true);
        // The 0.28-second pull matches the time BerserkersHook spends dragging the player.
        yield return new WaitForSeconds(0.28f);
        GetComponent<Animator>().SetBool("att3", false);

        info.bHumming = true;
        info.nState = MOVINGSTATE;
        procCurrPattern = null;
    }

    public void IdleAnim()
    {
        int n = GetComponent<Animator>().parameterCount;

        info.nState = MOVINGSTATE;
        info.bHumming = true;

        // Bools named att1 to attN are cleared, one for each animator parameter. For example, four
        // parameters clear att1 through att4.
        for (int ndx = 0; ndx < n; ++ndx)
					GetComponent<Animator>().SetBool(string.Format("att{0}", ndx+1), false);
    }

    /// <summary>
    /// A grab cuts the current pattern short and replaces it with the pull-back animation.
    /// </summary>
    public void Hooking()
    {
        IdleAnim();
        if(procCurrPattern != null)
		{
            StopCoroutine(procCurrPattern);
        }
        procCurrPattern = StartCoroutine(BackHook(0.0f));
    }

    public void Attacking()
    {
        IdleAnim();
        if (procCurrPattern != null)
        {
            StopCoroutine(procCurrPattern);
        }
        procCurrPattern = StartCoroutine(Attack(1.0f));
    }

    public void StopState()
    {
        IdleAnim();
        if (procCurrPattern != null)
        {
            StopCoroutine(procCurrPattern);
        }
        // The zombie is left with no pattern and the att flags cleared, in the moving state with
        // homing on.
        procCurrPattern = null;
    }
}
