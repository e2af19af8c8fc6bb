/*
 * Chains lightning from the player through up to three nearby living enemies, nearest first. Fire
 * picks the targets and pays MP only when at least one enemy is found. ChainProc then wires one
 * child segment per link, one segment per frame. CheckDisposePoint ends the skill after 0.45 s per
 * link and unfreezes the player. ChainHitChild reads nCurrentCount and the damage settings from
 * here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChainLighting : SkillBaseCtrl
{
    /// <summary>
    /// Holds the player first, then the targets in order; link i runs from targets[i] to
    /// targets[i+1].
    /// </summary>
    List<GameObject> targets = new List<GameObject>();
    int nMaxCount = 3;
    /// <summary>
    /// ChainHitChild reads this to scale damage; it rises by one for each target added.
    /// </summary>
    public int nCurrentCount = 0;
    public override void Fire()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        List<GameObject> enemys = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));
        List<KeyValuePair<float, GameObject>> sortMap = new List<KeyValuePair<float, GameObject>>();

        for (int i = 0; i < enemys.Count; i++)
        {
            float dist = Vector2.Distance(enemys[i].transform.position, Player.transform.position);
            if (dist <= 9f)
            {
                // Enemies at exactly the same distance are all kept.
                sortMap.Add(new KeyValuePair<float, GameObject>(dist, enemys[i]));
            }
        }
        // OrderBy is a stable sort, so enemies at equal distance keep the order they were found
        // in.
        List<GameObject> sortEnemy = sortMap.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();

        targets.Clear();
        targets.Add(Player);
        for (int i=0; i < sortEnemy.Count; i++)
        {
            GameObject target = sortEnemy[i];
            // The count test caps the list at nMaxCount + 1 entries (the player plus three
            // enemies). Dead or destroyed enemies are skipped without using a slot.
            if(target && (float)target.GetComponent<MonsterBase>().info.fHP > 0f && targets.Count < nMaxCount + 1)
            {
                targets.Add(target);
                nCurrentCount++;
            }
        }
        PlayerCtrl.PlayerInfo pinfo = Player.GetComponent<PlayerCtrl>().info;

        int ChildSize = transform.childCount;
        // Every segment starts hidden; ChainProc turns on only as many segments as there are
        // links.
        for(int i=0; i < ChildSize; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        // The MP cost, attack flag and sound apply only when an enemy was chained. With no enemy,
        // CheckDisposePoint disposes at once.
        if (targets.Count > 1)
        {
            pinfo.nMP = pinfo.nMP - nCost;
            Player.GetComponent<PlayerCtrl>().info.bAtt = false;
            gameObject.GetComponent<CustomSoundSource>().Play(0);
        }
        

        StartCoroutine(ChainProc());
        StartCoroutine(CheckDisposePoint());

    }

    IEnumerator ChainProc()
    {
        int idx = 0;
        while (targets.Count > 1 && idx < targets.Count - 1)
        {
            SoundManager.Instance.Play("sfx_skill_electric_ball+chain_01");
            // Child idx is segment idx, so the object needs at least as many children as there are
            // links.
            GameObject range = transform.GetChild(idx).gameObject;
            range.SetActive(true);
            range.GetComponent<ChainChild>().start = targets[idx];
            range.GetComponent<ChainChild>().end = targets[idx + 1];
            range.GetComponent<ChainChild>().Fire();
            idx++;
            yield return null;
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        float timer = 0f;
        // Three links give 1.35 s; zero links give 0 s.
        float mtimer = 0.45f * (targets.Count - 1);
        
        while(true)
        {
            if(timer >= mtimer)
            {
                SkillDispose();
                
                Player.GetComponent<PlayerCtrl>().Freeze(false);
                break;
            }
            else if(targets.Count <= 1)
            {
                SkillDispose();
                
                Player.GetComponent<PlayerCtrl>().Freeze(false);
                break;
            }
            yield return null;
            timer += Time.deltaTime;
        }
    }

    public override void SkillDispose()
    {
        // Stops the chain sound before the base cleanup runs.
        SoundManager.Instance.Stop("sfx_skill_electric_ball+chain_01");
        base.SkillDispose();
    }
}
