/*
 * A turret that spins its Arrow child at a constant rate while a second coroutine fires pooled
 * bullets along the arrow's current facing every fFireFreq seconds. Start must find Head and set
 * up the pool before starting either coroutine, because both coroutines read Head and Fire
 * allocates from TerratBullets.
 */
using System.Collections;
using UnityEngine;

public class Terrat : StageObjBaseCtrl
{
    public float fFireFreq = 0.5f;
    public float fRotSpeed = 90f;

    private GameObject Head;


    void Start() 
    {
        Head = transform.Find("Arrow").gameObject;

        TerratBullets.Init(10,
            Resources.Load<GameObject>("Prefabs/instage/Objs/TerratBullet"),
            null);

        StartCoroutine(Rotate());
        StartCoroutine(Fire());
    }
    IEnumerator Rotate() 
    {
        float timer = 0f;
        while (true) 
        {
            // The angle grows with elapsed time and is never wrapped. For example, at 90 degrees
            // per second it reaches 180 after two seconds.
            Head.transform.rotation = Quaternion.Euler(0f, 0f, fRotSpeed * timer);
            yield return null;
            timer += Time.deltaTime;
        }
    }
    IEnumerator Fire() 
    {
        // fFireFreq is read once here, so changing it later does not change the firing interval.
        WaitForSeconds wait = new WaitForSeconds(fFireFreq);
        while (true) 
        {
            yield return wait;

            GameObject obj = TerratBullets.Alloc();
            if (obj != null)
            {
                obj.transform.rotation = Head.transform.rotation;
                // The bullet spawns 1.5 units out along the arrow, but it is given the turret's
                // own position as vStart.
                obj.transform.position = transform.position + Head.transform.right.normalized * 1.5f;
                obj.GetComponent<LinearMovable>().velocity = Head.transform.right.normalized * 10f;
                obj.GetComponent<TerratBullet>().vStart = transform.position;
                obj.GetComponent<TerratBullet>().pool = TerratBullets;
                obj.GetComponent<TerratBullet>().Init();
            }
        }
    }

    private ObjectPool TerratBullets = new ObjectPool();
}
