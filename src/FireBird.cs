/*
 * A fire bird that flies from the player in the aimed direction through walls and ends at the
 * farthest wall the ray meets. Fire measures that distance with a 200-unit raycast, sets the
 * velocity, and starts a one-second fade-in and the distance check. The check disposes the bird
 * and clears the player's bUseSkill. Enemies it touches are damaged without ending its flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireBird : SkillBaseCtrl
{
    /// <summary>
    /// Launch point; travel distance is measured from here.
    /// </summary>
    private Vector3 vStart;
    /// <summary>
    /// Distance from vStart to the farthest wall hit; reaching it disposes the bird.
    /// </summary>
    private float fDisposeDist;

    private void Start()
    {
    }

    public override void Fire()
    {
        var player_ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = player_ctrl.info.vMoveDir;
        vSkillFireDir = player_ctrl.GetSkillDir(vSkillFireDir);
        player_ctrl.info.vDir = vSkillFireDir;
        player_ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.rotation = GetSkillRotation();
        vStart = Player.transform.position;

        // Hits along 200 units are filtered to walls and keyed by distance, so the last entry is
        // the farthest. At least one wall must lie on the ray, and SortedList.Add rejects two
        // walls at the same distance.
        var list = new List<RaycastHit2D>(Physics2D.RaycastAll(vStart, vSkillFireDir, 200.0f));
        var wallList = list.FindAll((RaycastHit2D col) => { return col.collider.CompareTag("Wall"); });
        SortedList<float, RaycastHit2D> sortedList = new SortedList<float, RaycastHit2D>();
        for (int i = 0; i < wallList.Count; ++i)
            sortedList.Add(wallList[i].distance, wallList[i]);

        var front_wall = sortedList.Values[0];
        var rear_wall = sortedList.Values[sortedList.Count - 1];
        fDisposeDist = Vector2.Distance(vStart, rear_wall.point);


        transform.position = vStart;
        // Speed is 10 times the aim vector, starting from the player's position with the sprite
        // fully transparent.
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 10.0f;

        GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(BirdColor());
        StartCoroutine(CheckDisposePoint());

        gameObject.GetComponent<CustomSoundSource>().Play(0);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float damage = AppData.GetPlayerSkillDm(Player, this);
            bool bIsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);

            if (bIsCritical)
            {
                damage *= 1.5f;
            }

            // Null is passed where the other shots pass a dispose action, and no branch here
            // disposes the bird, so it keeps flying through enemies.
            collision.GetComponent<HitPoint>().ProcessHit(Player, damage, null, bIsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);

            return;
        }
        else if (collision.CompareTag("Stone"))
        {
            // Stones are triggered but never stop the bird.
            StoneBaseCtrl t_stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            t_stone.CheckStateAndAction();
        }
    }

    IEnumerator BirdColor()
    {
        float timer = 0;
        float mtimer = 1.0f;
        // Alpha follows timer / 1 s, e.g. 0.5 after half a second.
        while(timer < mtimer)
        {
            GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // With the farthest wall 14 units away, the bird is removed once it is 14 units from
            // vStart.
            if (Vector2.Distance(vStart, transform.position) >= fDisposeDist)
            {
                SkillDispose();
                var player_ctrl = Player.GetComponent<PlayerCtrl>();
                player_ctrl.bUseSkill = false;

                break;
            }
            yield return null;
        }
    }
}
