/*
 * Controls a thrown boss axe that spins 720° per second with a looping throw sound for 10 seconds,
 * damages any HitPoint it touches with its owner's attack value, then returns itself to its pool.
 */
using System.Collections;
using UnityEngine;

public class OrcRoadsAxe : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        StartCoroutine(Axeeeeeee());
    }

    IEnumerator Axeeeeeee()
    {
        float timer = 0.0f;
        float mtimer = 10.0f;
        SoundManager.Instance.Loop("sfx_boss_02_ax_throw_01",true); // Boss axe throw
        SoundManager.Instance.Play("sfx_boss_02_ax_throw_01");
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.Rotate(new Vector3(0, 0, 720 * Time.deltaTime));
        }
        SoundManager.Instance.Loop("sfx_boss_02_ax_throw_01",false);
        SoundManager.Instance.Stop("sfx_boss_02_ax_throw_01");
        ActionBeforeDispose();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Owner must carry a MonsterBase, whose info.fAtt is the damage passed on.
        if (collision.CompareTag("HitPoint"))
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
    }

    void OnDisable()
    {
        // Deactivation also stops Axeeeeeee, so the loop sound is ended here for axes disabled
        // early.
        SoundManager.Instance.Loop("sfx_boss_02_ax_throw_01",false);
        SoundManager.Instance.Stop("sfx_boss_02_ax_throw_01");
    }
}
