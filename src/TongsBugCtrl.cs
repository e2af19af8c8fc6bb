/*
 * Drives a monster whose only pattern is moving along info.vDir, while a per-frame check tracks
 * whether Target is within info.fDetectRange. That check, started through ComeAnim from Init, sets
 * nState and the animator's att1 flag from detection. It also starts Sic, which plays a sound and
 * keeps procS set for one second so the sound cannot restart sooner.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TongsBugCtrl : MonsterBase
{


    #region Init&Terminate
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.0f;
        info.fHP = info.fMaxHP = 100.0f;
        base.Init();

        ComeAnim(StateMachine, CheckTongsBugState);
    }

    //Call On Demand
    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }
    #endregion
    #region Implement_Abstract
    protected override void MakeMonstersSequence()
    {
        var i = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // A single step, homing for 2.5 s, forms the whole sequence.
        i.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));

        info.liSeq.Add(i);
    }

    protected override void ApplyData()
    {

    }
    #endregion
    #region CheckingState
    
    //몬스터별로 고유 메소드를 사용한다.
    //기본적으로 기본쓰레드에 넣지만, 추가적으로 다른 쓰레드에 넣어서 별개로 운용하는것도 가능하다.
    Coroutine procS = null;
    System.Collections.IEnumerator CheckTongsBugState()
    {
        while (true)
        {
            if (Target != null)
            {
                // When Target is null, the previous bDetected value is kept.
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange;
            }
            if ((bool)info.bDetected)
            {
                info.nState = 2;
                // Sic clears procS only after its 1 s wait, so while detection lasts the sound
                // replays about once per second and never overlaps itself.
                if( procS == null )
                    procS = StartCoroutine( Sic() );
            }
            else
                info.nState = 0;

            GetComponent<Animator>().SetBool("att1", info.bDetected);
            yield return null;
        }
    }

    System.Collections.IEnumerator Sic()
    {
        GetComponent<CustomSoundSource>().Play(0);
        yield return new WaitForSeconds(1.0f);
        procS = null;
    }
    #endregion
    #region Pattern
    System.Collections.IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = 1;
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    #endregion
}
