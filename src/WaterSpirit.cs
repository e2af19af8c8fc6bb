/*
 * Summons a water spirit that sweeps a water jet through a quarter turn. Fire aims the skill,
 * hides the WaterPump child and doubles the playback speed of its two particle systems. Anim then
 * plays the attack animation and, after 0.25 s, shows the pump and starts its ray-cast loop. It
 * returns playback to normal 0.15 s later and rotates the skill for three seconds before stopping
 * the particles and disposing it.
 */
using UnityEngine;
using System.Collections;

public class WaterSpirit : SkillBaseCtrl
{
    void Start()
    {
    }

    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        GameObject pump = transform.Find("WaterPump").gameObject;
        pump.SetActive(false);
        // The pump is inactive at this point, so the true argument is needed for
        // GetComponentsInChildren to return its particle systems.
        pump.GetComponentsInChildren<ParticleSystem>(true)[0].playbackSpeed = 2;
        pump.GetComponentsInChildren<ParticleSystem>(true)[1].playbackSpeed = 2;
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    private IEnumerator Anim()
    {
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(0.25f);
        GameObject pump = transform.Find("WaterPump").gameObject;
        pump.SetActive(true);
        pump.GetComponent<WaterPump>().Init();
        pump.GetComponentsInChildren<ParticleSystem>()[0].Play();
        pump.GetComponentsInChildren<ParticleSystem>()[1].Play();
        yield return new WaitForSeconds(0.15f);
        pump.GetComponentsInChildren<ParticleSystem>()[0].playbackSpeed = 1;
        pump.GetComponentsInChildren<ParticleSystem>()[1].playbackSpeed = 1;
        float timer = 0f;
        float mtimer = 3f;
        // Vector2.Angle only returns 0 to 180, so aims below the x axis are mirrored into 180 to
        // 360. For example, an aim of (0, -1) starts at 270 degrees.
        float curdeg = (vSkillFireDir.y < 0 ? (360f - Vector2.Angle(Vector2.right, vSkillFireDir)) : (Vector2.Angle(Vector2.right, vSkillFireDir)));
        // 90 degrees spread over 3 s is 30 degrees per second, so the jet turns counterclockwise
        // by about a quarter turn.
        float slice = 90 / mtimer;
        while(timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            curdeg += Time.deltaTime * slice;
            transform.rotation = Quaternion.Euler(0, 0, curdeg);
        }
        transform.rotation = GetSkillRotation();
        pump.GetComponentsInChildren<ParticleSystem>()[0].Stop();
        pump.GetComponentsInChildren<ParticleSystem>()[1].Stop();
        SkillDispose();
    }

    public override IEnumerator CheckDisposePoint()
    {
        // Disposal happens at the end of Anim, so this override only waits one frame.
        yield return null;
    }
}
