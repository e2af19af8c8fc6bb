/*
 * A pooled burst effect that keeps its own pool of child bullets. Start records each child's local
 * position and gives it this pool and the Owner. Each Init re-allocates all children and puts them
 * back in place as static bodies. The effect then drifts along the owner's facing for 1.5 seconds,
 * after which the children turn dynamic and are pushed outward in an even ring. The effect frees
 * itself 3 seconds after the drift ends.
 */
using System.Collections;
using UnityEngine;
public class OgreEffectCtrl : MonsterBulletBaseCtrl {
    public GameObject[] bullets;
    public ObjectPool Bullets = new ObjectPool();
    private Vector3[] vOriPos = new Vector3[29];
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }

    private void Start()
    {
        Bullets.Init(bullets);
        for(int i = 0;i < Bullets.Count;i++)
        {
            var bullet = Bullets.Alloc(i);
            if(bullet)
            {
                bullet.SetActive(true);
                vOriPos[i] = bullet.transform.localPosition;
                vOriPos[i].z = 0;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.GetComponent<BulletCtrl>().Owner = Owner;
            }
        }
    }

    public void Init()
    {
        // Frees every child first so Alloc can hand each one out again. When Alloc returns
        // nothing, the child is fetched directly with Get.
        Bullets.AllFree();
        for (int i = 0; i < Bullets.Count; i++)
        {
            var bullet = Bullets.Alloc(i);
            if (bullet)
            {
                bullet.SetActive(true);
                bullet.transform.localPosition = vOriPos[i];
                bullet.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            }
            else
            {
                bullet = Bullets.Get(i);
                bullet.SetActive(true);
                bullet.transform.localPosition = vOriPos[i];
                bullet.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            }
        }
        StartCoroutine(ForceProc());
        StartCoroutine(DisposeTimer());
    }

    private IEnumerator ForceProc()
    {
        yield return new WaitForSeconds(1.5f);
        // Spreads the pushes evenly around the ring. For example, with 8 bullets unit is 45, so
        // the pushes point at 0, 45, 90 and so on up to 315 degrees.
        var unit = 360f / bullets.Length;
        for(int i = 0;i < bullets.Length;i++)
        {
            var angle = unit * i;
            bullets[i].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            bullets[i].GetComponent<Rigidbody2D>().AddForceAtPosition((Quaternion.Euler(0, 0, angle) * Vector2.right).normalized*200.0f, Vector2.zero);
        }
    }

    private IEnumerator DisposeTimer()
    {
        float timer = 0;
        float mtimer = 1.5f;
        Vector2 vDir = Owner.GetComponent<MonsterBase>().info.vDir;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            var npos = vDir * 5.04f * Time.deltaTime;
            transform.position += (Vector3)npos;
        }
        yield return new WaitForSeconds(3.0f);
        ActionBeforeDispose();
    }
}
