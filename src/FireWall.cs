/*
 * Lays a line of six fire patches ahead of the player. Fire aims, builds the pool on first use and
 * pays MP. Anim then drops the patches one by one, while CheckDisposePoint frees them all and
 * disposes after a fixed 5 s.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class FireWall : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(6, Resources.Load<GameObject>("Prefabs/Skills/Fire/FW_Par"));
        }
        PlayerCtrl.PlayerInfo pinfo = Player.GetComponent<PlayerCtrl>().info;
        pinfo.nMP = pinfo.nMP - nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(Anim());

        StartCoroutine(CheckDisposePoint());
    }
    IEnumerator Anim()
    {
        float maxTimer = 0.15f;
        // Splitting 0.15 s over 6 patches gives 0.025 s between drops.
        float tslice = maxTimer / ChildPool.Count;

        SoundManager.Instance.Play("sfx_skill_fire_wall_01");

        Vector3 dir = new Vector3(vSkillFireDir.x, vSkillFireDir.y, 0f);
        for (int i=0; i < ChildPool.Count; i++)
        {
            yield return new WaitForSeconds(tslice);
            GameObject alloc = ChildPool.Alloc();

            if (alloc)
            {
                alloc.GetComponent<FireWallChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                // Patch i lands i+1 units along the aim from the cast point, so the patches reach
                // 1 to 6 units out.
                alloc.transform.position = transform.position + dir.normalized * 1f* (i+1);
                alloc.GetComponent<ParticleSystem>().Play();
            }
        }
        yield return null;
    }
    public override IEnumerator CheckDisposePoint()
    {
        // Patches last 5 s whether or not they hit anything.
        yield return new WaitForSeconds(5f);
        ChildPool.AllFree();
        SkillDispose();
    }
}
