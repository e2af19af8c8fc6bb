/*
 * A wall-mounted shooter that fires pooled bullets along its own right axis from the firepos child
 * every fFireFreq seconds. Each bullet gets a start point and the pool, so it can free itself. The
 * loop ends, and the object deactivates itself, once ConnectObj is set and no longer active.
 */
using System.Collections;
using UnityEngine;

public class WallThron : StageObjBaseCtrl
{
    public float fFireFreq = 0.5f;

    private GameObject FirePos;


    void Start()
    {
        FirePos = transform.Find("firepos").gameObject;
        Bullets.Init(10, 
            Resources.Load<GameObject>("Prefabs/instage/Objs/WallThronBullet"),
            null);

        StartCoroutine(Fire());
    }
    IEnumerator Fire()
    {
        WaitForSeconds wait = new WaitForSeconds(fFireFreq);

        while (true)
        {
            // This check comes before the wait, so if ConnectObj goes inactive during the wait,
            // one more bullet is still fired.
            if (ConnectObj != null && ConnectObj.activeInHierarchy == false)
                break;

            yield return wait;
            
            GameObject obj = Bullets.Alloc();
            if (obj != null)
            {
                obj.transform.rotation = transform.rotation;
                obj.transform.position = FirePos.transform.position;
                obj.GetComponent<LinearMovable>().velocity = transform.right.normalized * 10f;
                obj.GetComponent<WallThronBullet>().vStart = transform.position;
                obj.GetComponent<WallThronBullet>().pool = Bullets;
                obj.GetComponent<WallThronBullet>().Init();
            }
        }

        gameObject.SetActive(false);
    }
    

    private ObjectPool Bullets = new ObjectPool();
  
}
