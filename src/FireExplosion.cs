/*
 * Scatters fire explosions at random points of a fixed area. Fire aims from the player, creates
 * the child pool (size argument 10) on first use, and starts Anim, which spawns one explosion
 * every 0.15 s. It also starts CheckDisposePoint, which frees the children and disposes the skill
 * once all are done.
 */
using UnityEngine;
using System.Collections;

public class FireExplosion : SkillBaseCtrl
{
    public override void Fire()
    {
        var player_ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = player_ctrl.info.vMoveDir;
        vSkillFireDir = player_ctrl.GetSkillDir(vSkillFireDir);
        player_ctrl.info.vDir = vSkillFireDir;
        player_ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(10, Resources.Load<GameObject>("Prefabs/Skills/Fire/Explosion"), null);
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        var i = 0;
        // One child per pool slot, each after a 0.15 s wait; with a Count of 10 the last spawns
        // about 1.5 s after Fire.
        while (i < ChildPool.Count)
        {
            yield return new WaitForSeconds(0.15f);
            var obj = ChildPool.Alloc(i);

            if (obj)
            {
                obj.GetComponent<FireExplosionChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                // World position, not relative to the player: x from -16 to 16 and y from -6.5 to
                // 6.5.
                obj.transform.position = new Vector3(Random.Range(-16.0f, 16.0f), Random.Range(-6.5f, 6.5f), 0);

                obj.GetComponent<FireExplosionChild>().Init();
            }

            ++i;
        }

        yield return null;
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // All children go back to the pool before the skill disposes itself.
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
