/*
 * Base for breakable stones that are taken from and returned to an ObjectPool. Init sets HP and
 * may create a hidden drink pickup. Each CheckStateAndAction call removes one HP if IsBrokenable
 * allows, flashes the "hit" overlay and updates a pulsing "state" indicator by the remaining HP
 * fraction. At zero HP the stone calls ActionAfterBroken, frees itself to Pool and reveals the
 * drink at its position. Subclasses override IsBrokenable, CheckBulletDispose and
 * ActionAfterBroken, and child objects named "state" and "hit" must exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public abstract class StoneBaseCtrl : MonoBehaviour
{
    public ObjectPool Pool = null;
    public Sprite[] sprWhat;
    public GameObject[] Drinks;
    protected GameObject Drink = null;
    protected int nSprSelect = -1;
    /// <summary>
    /// The sprite changes only when the value is not -1 and sprWhat is non-empty; the value must
    /// then be a valid index into sprWhat.
    /// </summary>
    public int nSpr
    {
        set
        {
            nSprSelect = value;

            if (nSprSelect != -1 && sprWhat.Length != 0)
                gameObject.GetComponent<SpriteRenderer>().sprite = sprWhat[nSprSelect];
        }

        get => nSprSelect;
    }
    public string strUUID = "";
    public string strKorName = "";
    protected int nHP = 5;
    protected int nMaxHP = 5;

    public void Init(int _maxhp)
    {
        nMaxHP = nHP = _maxhp;
        GetComponent<BoxCollider2D>().isTrigger = false;

        // There is about a 35% chance, since Random.value must exceed 0.65. A stone that already
        // holds a drink does not roll again when Init runs after pooling.
        if(Drink == null && UnityEngine.Random.value > 0.65f)
        {
            var prefab = Drinks[UnityEngine.Random.Range(0, Drinks.Length)];
            Drink = Instantiate(prefab);
            Drink.SetActive(false);
        }
    }

    /* bullet에 맞은 경우, 사람(colide)가 돌을 파괴? 부쉈을때 */
    Coroutine procHitAnim = null;
    Coroutine procColorAnim = null;
    public void CheckStateAndAction()
    {
        if (IsBrokenable())
        {
            nHP--;
            ActionAfterHit();
        }

        GameObject goState = transform.Find("state").gameObject;
        SpriteRenderer sprState = goState.GetComponent<SpriteRenderer>();
        // With a maximum of 5 HP: HP 5 or 4 (ratio 1.0 or 0.8) hides the indicator, HP 3 or 2 (0.6
        // or 0.4) shows yellow, HP 1 (0.2) shows red, and 0 hides it.
        float fRate = nHP / (float)nMaxHP;
        if (0.7f <= fRate && fRate <= 1.0f)
        {
            goState.SetActive(false);

        }
        else if (0.4f <= fRate && fRate < 0.7f)
        {
            goState.SetActive(true);
            // The current alpha is kept so a running pulse is not interrupted.
            sprState.color = new Color(1.0f, 0.92f, 0.016f, sprState.color.a);

            // Only one pulse runs at a time; ColorAnim clears the handle once the indicator is
            // hidden, so a later state can start a new one.
            if (procColorAnim == null)
                procColorAnim = StartCoroutine(ColorAnim());
        }
        else if (0.0f < fRate && fRate < 0.4f)
        {
            goState.SetActive(true);
            sprState.color = new Color(1.0f, 0.0f, 0.0f, sprState.color.a);

            if (procColorAnim == null)
                procColorAnim = StartCoroutine(ColorAnim());
        }
        else
        {
            goState.SetActive(false);
        }

        if (nHP <= 0)
        {
            ActionAfterBroken();
            Pool.Free(gameObject);

            if (Drink != null)
            {
                Drink.transform.position = transform.position;
                Drink.SetActive(true);
            }
        
        }
    }
    
  

    IEnumerator ColorAnim()
    {
        GameObject goState = transform.Find("state").gameObject;
        SpriteRenderer sprState = goState.GetComponent<SpriteRenderer>();

        Color start = sprState.color;

        float timer = 0.0f;

        do
        {
            yield return null;

            // At 90 degrees per second, alpha peaks after 1 s and repeats every 2 s, scaled by the
            // alpha captured when the pulse began.
            timer += Time.deltaTime * 90.0f;
            float sin = Mathf.Abs(Mathf.Sin(timer * Mathf.Deg2Rad));

            float alpha = start.a * sin;
            sprState.color = new Color(start.r, start.g, start.b, alpha);
        } while (goState.activeInHierarchy);

        procColorAnim = null;
    }

    public void ActionAfterHit()
    {
        // A hit that arrives during a running flash is ignored rather than restarting the flash.
        if (procHitAnim == null)
            procHitAnim = StartCoroutine(HitAnim());
    }
    public virtual bool IsBrokenable()
    {
        return true;
    }

    public virtual bool CheckBulletDispose()
    {
        return true;
    }

    public virtual void ActionAfterBroken()
    {

    }

    IEnumerator HitAnim()
    {
        float timer = 0.0f;
        float mtimer = 0.05f;



        GameObject Hit = transform.Find("hit").gameObject;
        SpriteRenderer spr = Hit.GetComponent<SpriteRenderer>();
        Color start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color end = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        Hit.SetActive(true);
        spr.color = start;

        // The overlay fades in over 0.05 s and out over 0.05 s. The final assignment afterwards
        // makes sure it ends fully transparent, because the loop can exit before the blend reaches
        // 1.
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        timer = 0.0f;

        while (timer < mtimer)
        {
            spr.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        spr.color = start;
        Hit.SetActive(false);

        procHitAnim = null;
    }
}
