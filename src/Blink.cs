/*
 * Teleports the player up to 5 units along the move direction over fBlinkTime while a fading tail
 * and start and end particles play. The distance is shortened to 80% of the gap to the first Wall,
 * Stone or DontGo hit, or to 50% for DontGo. During the move the player's collider is disabled and
 * the sprite is hidden. Three coroutines run in parallel: TailAnim for the visuals, First for the
 * movement and end effect, and CheckDisposePoint, which returns the object to Ctrl.pool after the
 * blink cooldown.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class Blink : SkillBaseCtrl {

    /// <summary>
    /// This is the travel and tail-fade duration in seconds.
    /// </summary>
    public float fBlinkTime = 0.01f;
    private float fBlinkDist = 5;
    private Vector2 vStart;
    private Vector2 vEnd;
    private GameObject Tail;
    private GameObject Part_start;

    public override void Fire()
    {
        // The distance is reset on every Fire because a previous blink may have shortened it.
        fBlinkDist = 5.0f;

        Player.GetComponent<PlayerCtrl>().Freeze(true);

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP = info.nMP - nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        // The ray runs from the player along vMoveDir for the full 5 units and collects every
        // collider on that line.
        RaycastHit2D[] hits = Physics2D.RaycastAll(Player.transform.position, Player.GetComponent<PlayerCtrl>().info.vMoveDir, fBlinkDist);

        foreach (RaycastHit2D hit in hits)
        {
            if (hit)
            {
                if (hit.collider.name.Equals("Wall") || hit.collider.CompareTag("Stone") || hit.collider.CompareTag("DontGo"))
                {
                    if (hit.collider.CompareTag("DontGo"))
                    {
                        // DontGo areas keep a wider margin. For example, a hit 4 units away gives
                        // 2 here versus 3.2 for a wall or stone.
                        fBlinkDist = Mathf.Max(0.0f, Vector2.Distance(hit.point, Player.transform.position) * 0.5f);
                    }
                    else
                    {
                        fBlinkDist = Mathf.Max(0.0f, Vector2.Distance(hit.point, Player.transform.position) * 0.8f);
                    }

                    // Only the first matching hit in the returned array decides the distance.
                    break;
                }
            }
        }

        vStart = Player.transform.position;
        vEnd = Player.transform.position + (Vector3)Player.GetComponent<PlayerCtrl>().info.vMoveDir * fBlinkDist;

        float ang = 0;
        // A direction with y exactly 0 takes the else branch, so moving right, (1, 0), gives 360,
        // which is the same rotation as 0.
        if (Player.GetComponent<PlayerCtrl>().info.vMoveDir.y > 0)
        {
            ang = Vector2.Angle(Player.GetComponent<PlayerCtrl>().info.vMoveDir, Vector2.right);
        }
        else
        {
            ang = 360 - Vector2.Angle(Player.GetComponent<PlayerCtrl>().info.vMoveDir, Vector2.right);
        }

        transform.rotation = Quaternion.Euler(0, 0, ang);

        // Child 0 is the arrival particle, kept hidden until First reaches the end point.
        transform.GetChild(0).gameObject.SetActive(false);

        Tail = transform.Find("Tail").gameObject;
        Tail.GetComponent<SpriteRenderer>().color = Color.white;

        Part_start = transform.Find("start").gameObject;
        Part_start.SetActive(false);

        // First calls Freeze(false) and clears bUseSkill before its first yield, so those take
        // effect during this same Fire call.
        Player.GetComponent<PlayerCtrl>().Freeze(true);
        Player.transform.position = vStart;

        Part_start.transform.position = vStart;
        Part_start.SetActive(true);
        Part_start.GetComponent<ParticleSystem>().Play();

        // The collider stays off for the whole move and is turned back on in First once the player
        // is at vEnd.
        Player.GetComponent<CircleCollider2D>().enabled = false;

        StartCoroutine(TailAnim());
        StartCoroutine(First());
        StartCoroutine(CheckDisposePoint());
        SoundManager.Instance.Play("sfx_character_blink_01");

    }

    private IEnumerator TailAnim()
    {
        float timer = 0f;

        Tail.transform.position = vStart;
        Tail.SetActive(true);

        Player.GetComponent<PlayerCtrl>().OnOffPlayerSprite(false);

        // The tail's alpha falls linearly from 1 toward 0. With fBlinkTime 0.01 and a frame of
        // about 0.0167 s, the loop body runs only once.
        while(timer < fBlinkTime)
        {
            Tail.transform.position = Player.transform.position;
            Tail.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1.0f - timer / fBlinkTime);

            yield return null;
            timer += Time.deltaTime;
        }

        Tail.SetActive(false);
        Player.GetComponent<PlayerCtrl>().OnOffPlayerSprite(true);
    }

    private IEnumerator First()
    {
        float timer = 0f;

        // The first loop lerps to the midpoint over half the time, and the second continues from
        // vStart to vEnd. The motion is linear either way; at half time, both expressions give the
        // midpoint.
        float measure = fBlinkTime / 2;
        float check_0 = measure;

        Vector2 half = Vector3.Lerp(vStart, vEnd, 0.5f);

        Player.GetComponent<PlayerCtrl>().Freeze(false);
        Player.GetComponent<PlayerCtrl>().bUseSkill = false;

        while (timer < check_0)
        {
            Player.transform.position = Vector3.Lerp(vStart, half, timer / check_0);
            yield return null;
            timer += Time.deltaTime;
        }

        while (timer < fBlinkTime)
        {
            Player.transform.position = Vector3.Lerp(vStart, vEnd, timer / fBlinkTime);
            yield return null;
            timer += Time.deltaTime;
        }

        // Snapping to vEnd removes any gap left by the last frame step.
        transform.position = vEnd;
        Player.transform.position = vEnd;

        Player.GetComponent<CircleCollider2D>().enabled = true;

        timer = 0.0f;
        Part_start.SetActive(false);
        transform.GetChild(0).gameObject.SetActive(true);

        // The end particle stays visible for its system's configured duration, then is hidden
        // again.
        yield return new WaitForSeconds(transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().duration);
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public override IEnumerator CheckDisposePoint()
    {
        // Disposal is timed by the player's blink cooldown, not by the length of the movement.
        yield return new WaitForSeconds(Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime);
        SkillDispose();
    }

    /// <summary>
    /// The object is returned straight to the controller's pool, and nothing happens when Ctrl is
    /// null.
    /// </summary>
    public override void SkillDispose() {

        if (Ctrl != null)
        {
            Ctrl.pool.Free(gameObject);
        }

    }
}
