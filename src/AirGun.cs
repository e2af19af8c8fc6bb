/*
 * Fires one wind bullet from the player's fourth magic circle and keeps the skill alive until that
 * bullet is finished. Fire builds the child pool on first use. Anim then shows the circle, aims
 * after a 0.1 s delay and launches a pooled bullet. Meanwhile CheckDisposePoint keeps the skill on
 * the circle and refreshes the aim each frame. Once IsAllChildDone reports true, it frees the pool
 * and disposes the skill.
 */
using UnityEngine;
using System.Collections;

public class AirGun : SkillBaseCtrl
{
    public override void Fire()
    {
        // The pool survives between fires and is built only once, and Init is given a count of 1.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, Resources.Load<GameObject>("Prefabs/Skills/Wind/AirBullet"), null);
        }

        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    private IEnumerator Anim()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        pc.MagicCircles[3].SetActive(true);
        pc.MagicCircles[3].GetComponent<MagicCircle>().Fire();

        yield return new WaitForSeconds(0.1f);

        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(vSkillFireDir);
        transform.position = pc.MagicCircles[3].transform.position;
        transform.rotation = GetSkillRotation();

        GameObject wind = transform.Find("spr").gameObject;
        wind.GetComponent<Animator>().Play("AirShot");
        SoundManager.Instance.Play("sfx_skill_wind_airshot_01");
        GameObject child = ChildPool.Alloc();
        // Alloc can return nothing, in which case the bullet setup is skipped but the cost and
        // bAtt updates below still run.
        if(child)
        {
            Vector2 moveDir = vSkillFireDir;
            child.GetComponent<AirGunChlid>().SetParentInfo(Player, ChildPool, this, Ctrl);
            child.transform.position = transform.position;
            child.transform.rotation = transform.rotation;
            // The bullet's velocity is 20.5 times the unit aim vector, and CheckDisposeDistance is
            // given 20 as its distance limit.
            child.GetComponent<LinearMovable>().velocity = moveDir * 20.5f;
            child.GetComponent<AirGunChlid>().CheckDisposeDistance(20f);
        }
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        yield return new WaitForSeconds(0.5f);

        pc.MagicCircles[3].SetActive(false);
        wind.GetComponent<Animator>().StopPlayback();
    }
    public override IEnumerator CheckDisposePoint()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();

        while (true)
        {
            vSkillFireDir = pc.info.vMoveDir;
            vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
            pc.info.vDir = vSkillFireDir;
            pc.CalcRotationFromVector(vSkillFireDir);
            transform.position = pc.MagicCircles[3].transform.position;
            transform.rotation = GetSkillRotation();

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
