/*
 * Same behaviour as the single beam, but with two beams that fire in opposite directions from one
 * head and share one on/off cycle. Each frame, Zeeng casts rays along the head's right axis and
 * its reverse and scales rasor[0] and rasor[1] separately to their nearest Wall or Stone hit,
 * ignoring ConnectObj. Once ConnectObj becomes inactive, the loop in Rasor ends after its current
 * cycle, stops Zeeng and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class Rasor_type2 : StageObjBaseCtrl
{
    /// <summary>
    /// Both entries are overwritten every frame from the head's rotation, so the starting values
    /// are used only before the first Zeeng pass.
    /// </summary>
    private Vector2[] vDir = { Vector2.right, Vector2.left };

    public GameObject head;
    /// <summary>
    /// Every method reads indices 0 and 1, so this array needs at least two beams, and any beam
    /// past the second is ignored.
    /// </summary>
    public GameObject[] rasor;

    private bool bCheck = false;
    private Coroutine procZ;

    #region UNITY LOGIC
    void Start()
    {
        StartCoroutine(Rasor());
    } 
    #endregion

    IEnumerator Spark()
    {
        float deg = 0f;
        float mdeg = 360f;
        float speed = 480f;
        SpriteRenderer[] spr = { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>() };
        // Both colliders stay off during the 0.75-second flicker, and both are turned back on
        // together when it ends.
        TurnOff();

        while (deg < mdeg)
        {
            yield return null;
            deg += Time.deltaTime * speed;
            for (int i = 0; i < 2; ++i)
            {
                spr[i].color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            }
        }

        TurnOn();
    }

    public void TurnOff()
    {
        SpriteRenderer[] spr = { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>() };
        for (int i = 0; i < 2; ++i)
        {
            rasor[i].GetComponent<BoxCollider2D>().enabled = false;
            spr[i].color = new Color(1f, 1f, 1f, 0f);
        }
    }

    public void TurnOn()
    {
        SpriteRenderer[] spr = { rasor[0].GetComponent<SpriteRenderer>(), rasor[1].GetComponent<SpriteRenderer>() };
        for (int i = 0; i < 2; ++i)
        {
            rasor[i].GetComponent<BoxCollider2D>().enabled = true;
            spr[i].color = new Color(1f, 1f, 1f, 1f);
        }
    }

    IEnumerator Rasor()
    {
        if (procZ == null)
            procZ = StartCoroutine(Zeeng());

        while (!bCheck)
        {
            yield return StartCoroutine(Spark());
            yield return new WaitForSeconds(2.5f);
            TurnOff();
            yield return new WaitForSeconds(2f);
        }

        if(procZ != null)
            StopCoroutine(procZ);

        // The object deactivates only after the last full cycle has ended, so up to about 5.25
        // seconds can pass after ConnectObj disappears.
        gameObject.SetActive(false);
    }

    IEnumerator Zeeng()
    {
        while (true)
        {
            //장애물 찾기 START
            vDir[0] = head.transform.right;
            // The second ray points exactly opposite the first, so the two beams always stay on
            // one line through the head.
            vDir[1] = -head.transform.right;

            var item = new List<RaycastHit2D>(Physics2D.RaycastAll(head.transform.position, vDir[0], 100f));
            var item1 = new List<RaycastHit2D>(Physics2D.RaycastAll(head.transform.position, vDir[1], 100f));

            var col = item.Find(hitCol => (hitCol.collider.CompareTag("Wall") || hitCol.collider.CompareTag("Stone")) && !hitCol.collider.gameObject.Equals(ConnectObj));
            // A miss on one side leaves only that beam's scale unchanged; the other side still
            // updates.
            var col1 = item1.Find(hitCol => (hitCol.collider.CompareTag("Wall") || hitCol.collider.CompareTag("Stone")) && !hitCol.collider.gameObject.Equals(ConnectObj));
            if (col)
            {
                // The hit distance divided by 5.9 becomes the beam's x scale; a wall 5.9 units
                // away gives scale 1.
                float len = col.distance / 5.9f;
                Vector3 tScale = rasor[0].transform.localScale;
                tScale.x = len;
                rasor[0].transform.localScale = tScale;
            }

            if (col1)
            {
                // This side works the same way: a hit 17.7 units away gives scale 3.
                float len = col1.distance / 5.9f;
                Vector3 tScale = rasor[1].transform.localScale;
                tScale.x = len;
                rasor[1].transform.localScale = tScale;
            }
            //장애물 찾기 END


            yield return null;
            
            if (!bCheck)
            {
                // When ConnectObj is null, the shutdown never triggers and both beams keep
                // cycling.
                if (ConnectObj != null)
                {
                    if (!ConnectObj.activeInHierarchy)
                    {
                        bCheck = true;
                    }
                }
            }
        }
    }
}
