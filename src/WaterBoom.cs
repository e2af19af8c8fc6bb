/*
 * Fires a slow water ball that bursts into a ring of eight WaterBoomChild droplets when it hits an
 * enemy. Fire aims, builds the droplet pool on first use, sets the ball moving and resets its
 * sprite. The hit callback starts Anim, which plays the burst and then spawns the ring.
 * CheckDisposePoint polls from Fire onward and ends the skill once IsAllChildDone reports true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterBoom : SkillBaseCtrl
{
    public override void Fire()
    {
        var move = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = move.info.vMoveDir;
        vSkillFireDir = move.GetSkillDir(vSkillFireDir);
        move.info.vDir = vSkillFireDir;
        move.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(8, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterBoomChild"));
        }

        // The ball itself travels at 10 times the fire direction. The droplets wait in the pool
        // until a hit.
        GetComponent<LinearMovable>().velocity = (vSkillFireDir * 10f);

        PlayerCtrl.PlayerInfo playerinfo = Player.GetComponent<PlayerCtrl>().info;

        playerinfo.nMP -= (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)(int)nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = (CodeStage.AntiCheat.ObscuredTypes.ObscuredBool)false;



        // Restores the sprite on each cast, since Anim fades it out and deactivates it.
        var spr = transform.Find("spr").gameObject;
        var sprRenderer = spr.GetComponent<SpriteRenderer>();
        spr.SetActive(true);
        sprRenderer.color = Color.white;
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        float timer = 0;
        float mtimer = 0.15f;
        var me = transform.Find("spr").gameObject;
        var spr = me.GetComponent<SpriteRenderer>();
        Color sc = Color.white;
        Color ec = new Color(1, 1, 1, 0);
        Vector3 ss = Vector3.one;
        Vector3 es = new Vector3(1.5f, 1.5f, 1f);
        // Over 0.15 s the sprite grows from scale 1 to 1.5 and fades to transparent. At 0.075 s it
        // is at scale 1.25 and half opaque.
        while(timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            me.transform.localScale = Vector3.Lerp(ss, es, timer / mtimer);
            spr.color = Color.Lerp(sc, ec, timer / mtimer);
        }
        me.SetActive(false);

        // Spreads the droplets evenly around a full turn. With eight in the pool, ftarget is 45°,
        // so droplet i leaves at 45·i degrees from the aim.
        float ftarget = 360f / ChildPool.Count;
        for (int i = 0; i < ChildPool.Count; i++)
        {

            GameObject go = ChildPool.Alloc();

            if (go)
            {
                var follow = go.GetComponent<WaterBoomChild>();
                follow.SetParentInfo(Player, ChildPool, this, Ctrl);
                // Droplets start from the ball's position at the end of the burst and move at
                // speed 6.5.
                go.transform.position = transform.position;
                Vector2 dir = Quaternion.Euler(0, 0, ftarget * i) * vSkillFireDir;
                go.GetComponent<LinearMovable>().velocity = dir * 6.5f;
            }

        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.CompareTag("HitPoint"))
        {
            float ndm = AppData.GetPlayerSkillDm(Player, this);
            var hit = collision.GetComponent<HitPoint>();
            bool bcri = AppData.IsPlayerCriticalAttack(hit.Owner, Player);
            if (bcri)
            {
                ndm *= 1.5f;
            }

            // The burst starts only through ProcessHit's callback, so only a hit point triggers
            // the ring.
            hit.ProcessHit(Player, ndm, () => { StartCoroutine(Anim()); }, bcri);
            hit.ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            // Hitting a wall frees any droplets before the skill is disposed.
            ChildPool.AllFree();

            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (obj.CheckBulletDispose())
            {
                SkillDispose();
            }
            obj.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        
        while (true)
        {
            if (IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
                break;
            }
            yield return null;

        }
    }

    
 }
