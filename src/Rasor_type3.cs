/*
 * Runs a four-beam laser hazard around the head object. One loop flashes the beams in, keeps them
 * live for 2.5 seconds, then switches them off for 2 seconds. A parallel coroutine casts four rays
 * each frame and stretches each beam to the nearest wall or stone, ignoring ConnectObj. When
 * ConnectObj becomes inactive, that coroutine sets bCheck; the loop then stops the ray coroutine
 * and deactivates this object. rasor needs at least four entries, each with a SpriteRenderer and a
 * BoxCollider2D, and entry i is paired with ray direction i.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Rasor_type3 : StageObjBaseCtrl
{
    public GameObject head;
    public GameObject[] rasor;
    bool bCheck = false;

    /// <summary>
    /// Holds the four ray directions, rewritten every frame by Zeeng.
    /// </summary>
    Vector2[] vDir = new Vector2[4] { Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero };

    private void Start()
    {
        StartCoroutine(Rasor());
    }

    IEnumerator Spark()
    {
        float deg = 0.0f;
        float mdeg = 360.0f;
        float speed = 480.0f;

        SpriteRenderer[] spr = new SpriteRenderer[4] { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>(), rasor[2].GetComponent<SpriteRenderer>(), rasor[3].GetComponent<SpriteRenderer>() };

        TurnOff();
        // Colliders stay disabled during the flash. At 480 degrees per second, deg passes 360
        // after about 0.75 s, and alpha follows the absolute sine, so the beams blink twice before
        // TurnOn makes them solid.
        while (deg < mdeg)
        {
            yield return null;

            deg += Time.deltaTime * speed;

            for (int i = 0; i < 4; ++i)
            {
                spr[i].color = new Color(1, 1, 1,
                                         Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            }
        }

        TurnOn();
    }

    public void TurnOff()
    {
        SpriteRenderer[] spr = new SpriteRenderer[4] { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>(), rasor[2].GetComponent<SpriteRenderer>(), rasor[3].GetComponent<SpriteRenderer>() };
        for (int i = 0; i < 4; ++i)
        {
            rasor[i].GetComponent<BoxCollider2D>().enabled = false;
            spr[i].color = new Color(1, 1, 1, 0);
        }
    }

    public void TurnOn()
    {
        SpriteRenderer[] spr = new SpriteRenderer[4] { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>(), rasor[2].GetComponent<SpriteRenderer>(), rasor[3].GetComponent<SpriteRenderer>() };
        for (int i = 0; i < 4; ++i)
        {
            rasor[i].GetComponent<BoxCollider2D>().enabled = true;
            spr[i].color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Keeps a handle so a second Zeeng is never started and the running one can be stopped on
    /// exit.
    /// </summary>
    Coroutine procZ = null;
    IEnumerator Rasor()
    {
        if (procZ == null) procZ = StartCoroutine(Zeeng());

        // bCheck is read only between cycles, so the current flash, active and off phases finish
        // after ConnectObj goes inactive.
        while (bCheck == false)
        {
            //이펙트 생기는...
            yield return StartCoroutine(Spark());

            //2.5초간 공격 수행 대기
            yield return new WaitForSeconds(2.5f);

            //효과 끄기
            TurnOff();

            yield return new WaitForSeconds(2);

        }

        if (procZ != null) StopCoroutine(procZ);
        gameObject.SetActive(false);
    }

    IEnumerator Zeeng()
    {
        RaycastHit2D[] hits;
        while (true)
        {
            for (int i = 0; i < 4; ++i)
            {
                // Rotating head's right vector by 0, 90, 180 and 270 degrees gives four
                // perpendicular rays that follow the head's rotation.
                vDir[i] = (Quaternion.Euler(0, 0, i * 90) * head.transform.right).normalized;
                hits = Physics2D.RaycastAll(head.transform.position, vDir[i], 100);
                // Find returns the first array entry tagged Wall or Stone that is not ConnectObj.
                // If nothing qualifies within 100 units, the beam keeps its previous length.
                RaycastHit2D hit = new List<RaycastHit2D>(hits).Find(col => (col.collider.CompareTag("Wall") || col.collider.CompareTag("Stone")) && !col.collider.gameObject.Equals(ConnectObj));

                if (hit)
                {
                    //충돌 지점까지의 거리 측정후 비율 계산
                    float real = hit.distance / 5.9f;
                    Vector3 scale = rasor[i].transform.localScale;
                    scale.x = real;
                    rasor[i].transform.localScale = scale;
                }
            }
            yield return null;

            // Once set, bCheck stays true, and the ray loop keeps running until Rasor stops it.
            if (bCheck == false)
            {
                if ((ConnectObj != null))
                {
                    if (ConnectObj.activeInHierarchy == false) bCheck = true;
                }
            }
        }
    }
}
