/*
 * Launches a spinning tornado that wanders at random for five seconds. It leaves the player at 5
 * times the aim vector; after that, RndDir picks a new random heading at speed 15 every half
 * second. Update spins it 7200 degrees per second, which is 20 turns. Contacts damage hit points
 * and notify stones without stopping it, and CheckDisposePoint ends it after five seconds.
 */
using UnityEngine;
using System.Collections;

public class Tornado : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        // Unlike AirGun, BlowAttack, WaterSpirit and WindBlade, this aim is not written back to
        // the player's vDir and the player is not turned.
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 5f;
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(RndDir());
        StartCoroutine(CheckDisposePoint());
    }

    private void Update()
    {
        transform.Rotate(0, 0, Time.deltaTime * 7200f);
    }

    private IEnumerator RndDir()
    {
        WaitForSeconds wait = new WaitForSeconds(1f * 0.5f);
        while(true)
        {
            yield return wait;
            Vector2 dir = Vector2.right;
            // Rotating Vector2.right by a random 0 to 360 degree angle gives a unit vector, so the
            // speed is always 15. The first change comes half a second after firing.
            dir = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector2.right;
            GetComponent<LinearMovable>().velocity = dir * 15f;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Skill DM
            float dm = AppData.GetPlayerSkillDm(this.Player, this);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, this.Player);
            if (bCritical)
            {
                dm *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(this.Player, dm, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(this.Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        WaitForSeconds wait = new WaitForSeconds(5f);
        yield return wait;
        SkillDispose();
    }
}
