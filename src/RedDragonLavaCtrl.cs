/*
 * A pooled lava pool that fades its sprite in from transparent over 1 second, then waits maxtimer
 * more seconds before disposing. Disposal clears the lava flag and restores the default run speed
 * on the player the owner monster currently targets, then frees the object.
 */
using System.Collections;
using UnityEngine;
public class RedDragonLavaCtrl : MonsterBulletBaseCtrl {
    private Coroutine procT;
    public void Init(float maxtimer)
    {
        // Stopping the previous Anim lets Init be called again on a reused instance without two
        // fades running at once.
        if (procT != null)
            StopCoroutine(procT);
        procT = StartCoroutine(Anim(maxtimer));
    }
    private IEnumerator Anim(float maxtimer)
    {
        var spr = GetComponent<SpriteRenderer>();
        var start = new Color(1, 1, 1, 0);
        var end = new Color(1, 1, 1, 1);
        float timer = 0;
        float mtimer = 1;
        spr.color = start;
        while(timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, (timer / mtimer));
            yield return null;
            timer += Time.deltaTime;
        }
        spr.color = end;
        StartCoroutine(Timer(maxtimer));
    }
    private IEnumerator Timer(float maxtimer)
    {
        yield return new WaitForSeconds(maxtimer);
        ActionBeforeDispose();
    }
    public override void ActionBeforeDispose()
    {
        if(Owner.GetComponent<MonsterBase>().Target)
        {
            var target = Owner.GetComponent<MonsterBase>().Target;
            target.GetComponent<PlayerCtrl>().info.bInLava = false;
            target.GetComponent<PlayerCtrl>().info.fRunSpeed = target.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        }
        Pool.Free(this.gameObject);
    }
}
