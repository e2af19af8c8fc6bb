/*
 * Drives a monster that switches between moving along info.vDir and two bullet attacks, each fed
 * by its own ObjectPool of 20 objects. Init sets speed and health, fills both pools and hands
 * control to the base class and ComeAnim. MakeMonstersSequence registers the pattern order with
 * durations in info.liSeq. Each pattern coroutine sets info.nState, info.bHumming and the
 * animator's att flag for its phase, then sets procCurrPattern to null when it ends.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MetalBeeCtrl : MonsterBase
{
    #region BulletPattern
    /// <summary>
    /// In this class Bullet2s feeds only Shoot, while the inherited Bullets pool feeds only Shower.
    /// </summary>
    private ObjectPool Bullet2s = new ObjectPool();
    #endregion

    #region Init&Terminate
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 60.0f;
        // Index 0 of MyOriBullets becomes the Shower bullet and index 1 the Shoot bullet.
        Bullets.Init(20, MyOriBullets[0], null);
        Bullet2s.Init(20, MyOriBullets[1], null);

        base.Init();

        ComeAnim(StateMachine, CheckArcState);

        SoundManager.Instance.Play("sfx_boss_middle_03");
    }

    //Call On Demand
    public override void CancelAllState()
    {
        CancelCurrentState();
        // Each recorded coroutine is stopped, then the list is cleared so stopped handles are not
        // kept.
        foreach(Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }
    #endregion
    #region Implement_Abstract
    protected override void MakeMonstersSequence()
    {
        // One cycle of four steps: homing 1.5, Shower 3.5, homing 1.5, Shoot 5.5, added to
        // info.liSeq as a single entry.
        var i = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        i.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat> (TargetHomming, 1.5f));
        i.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat> (Shower, 3.5f));
        i.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat> (TargetHomming, 1.5f));
        i.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat> (Shoot, 5.5f));

        info.liSeq.Add(i);
    }

    protected override void ApplyData()
    {
        
    }
    #endregion
    #region StateMachine
    System.Collections.IEnumerator CheckArcState()
    {
        while( true )
        {
            
            yield return null;
        }
    }
    #endregion
    #region Pattern
    System.Collections.IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.bHumming = true;
        GetComponent<Animator>().SetBool("att", false);

        info.nState = 1;
        // Moves info.vDir * fRunSpeed units per second; with a duration of 1.5, fRunSpeed 2 and a
        // unit vDir, that is about 3 units.
        while ( timer < _during )
        {
            transform.position += (Vector3)(info.vDir * ( info.fRunSpeed ) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }
    System.Collections.IEnumerator RunAway(float _during)
    {
        // Without detection no movement happens, and the coroutine ends at once, still clearing
        // bRunAway and procCurrPattern.
        if (info.bDetected)
        {
            float timer = 0.0f;
            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * (info.fRunSpeed) * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    System.Collections.IEnumerator Shower(float _during)
    {
        Bullets.AllFree();
        info.bHumming = false;
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        // After a 0.45 s windup, 20 shots are spaced 2.0/20 = 0.1 s apart, so the volley lasts
        // about 2 s.
        yield return new WaitForSeconds(0.45f);
        int count = 20;
        float tslice = 2.0f / count;
        Quaternion q = transform.rotation;
        SoundManager.Instance.Play("sfx_mon_attack_dia_02");
        for (int i = 0; i < count; ++i)
        {
            Vector2 _from = transform.position;
            // Each shot is turned a random -60 to 60 degrees from the rotation captured before the
            // loop and flies along that rotated +X axis at 8.04 units per second.
            Quaternion ang = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-60.0f, 60.0f)) * q;
            GameObject shot = Bullets.Alloc();
            // A null Alloc skips the shot but not the wait, so the volley keeps its timing.
            if (shot != null)
            {
                shot.GetComponent<BulletCtrl>().Pool = Bullets;
                shot.GetComponent<BulletCtrl>().Owner = gameObject;
                shot.transform.position = _from;
                shot.transform.rotation = ang;
                shot.GetComponent<LinearMovable>().velocity = (Vector2)(ang * Vector2.right * 8.04f);
            }
            yield return new WaitForSeconds(tslice);
        }

        info.bHumming = true;
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    System.Collections.IEnumerator Shoot(float _during)
    {
        Bullet2s.AllFree();
        info.bHumming = false;
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);

        yield return new WaitForSeconds(0.45f);
        float timer = 0.0f;
        float mtimer = 0.5f;
        Quaternion qCur = transform.rotation;
        // Slerp turns the body 180 degrees over 0.5 s as timer / mtimer climbs to 1; the
        // assignment after the loop sets the exact end rotation.
        Quaternion qEnd = Quaternion.Euler(0, 0, 180.0f) * qCur;
        while( timer < mtimer )
        {
            yield return null;
            timer += Time.deltaTime;
            transform.rotation = Quaternion.Slerp(qCur, qEnd, timer / mtimer);
        }
        transform.rotation = qEnd;
        
        yield return new WaitForSeconds(0.5f);

        int count = 20;
        // Fires 20 shots 0.15 s apart while d advances 18 degrees per shot. As a result, a =
        // sin(d)*60 sweeps 0, then 60 at shot 5, 0 at shot 10 and -60 at shot 15.
        float tslice = 3.0f / count;
        float dt = 360.0f / count;
        float d = 0;
        for (int i = 0; i < count; ++i)
        {
            Vector2 _from = transform.position;
            float a = Mathf.Sin(d* Mathf.Deg2Rad) * 60.0f;
            // The bullet flies along info.vDir rotated by a. The body's rotation is set to the
            // absolute angle a + 180, not relative to qCur, and qCur is restored after the loop.
            Vector2 _dir = Quaternion.Euler(0, 0, a) * info.vDir.normalized;
            SoundManager.Instance.Play("sfx_mon_attack_dia_02");
            GameObject shot = Bullet2s.Alloc();
            transform.rotation = Quaternion.Euler(0, 0, a + 180.0f);
            if (shot != null)
            {
                shot.GetComponent<BulletCtrl>().Pool = Bullet2s;
                shot.GetComponent<BulletCtrl>().Owner = gameObject;
                shot.transform.position = _from;
                shot.transform.rotation = Quaternion.Euler(0, 0, a);
                shot.GetComponent<LinearMovable>().velocity = (Vector2)(_dir * 7.04f);
            }


            yield return new WaitForSeconds(tslice);

            d += dt;
        }
       
        transform.rotation = qCur;
        info.bHumming = true;
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }
#endregion
}
