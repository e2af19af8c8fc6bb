/*
 * A single laser beam that repeats a cycle: it flickers in, stays lit and harmful for 2.5 seconds,
 * then goes dark for 2 seconds. A second coroutine runs every frame, casting a ray along the
 * head's right axis and stretching the beam to the first Wall or Stone hit that is not ConnectObj.
 * When ConnectObj goes inactive, Zeeng sets bCheck, and Rasor then stops Zeeng and deactivates the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Rasor_type1 : StageObjBaseCtrl
{
    private Vector2 vDir = Vector2.right;

    public GameObject head;
    public GameObject rasor;

    /// <summary>
    /// Written only by Zeeng and read by Rasor between cycles, so the current cycle always finishes
    /// before the object shuts down.
    /// </summary>
    private bool bCheck = false;
    /// <summary>
    /// Holds the Zeeng handle so that it is started only once and can be stopped at the end.
    /// </summary>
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
        SpriteRenderer spr = rasor.GetComponent<SpriteRenderer>();
        // The collider stays off during the flicker, so only the fully lit beam can touch the
        // player.
        TurnOff();

        // At 480 degrees per second, the 360-degree sweep takes 0.75 seconds, and |sin| brings
        // alpha up and down twice.
        while (deg < mdeg)
        {
            yield return null;
            deg += Time.deltaTime * speed;
            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
        }

        TurnOn();
    }

    public void TurnOff()
    {
        SpriteRenderer spr = rasor.GetComponent<SpriteRenderer>();
        rasor.GetComponent<BoxCollider2D>().enabled = false;

        spr.color = new Color(1f, 1f, 1f, 0f);
    }

    public void TurnOn()
    {
        SpriteRenderer spr = rasor.GetComponent<SpriteRenderer>();
        rasor.GetComponent<BoxCollider2D>().enabled = true;

        spr.color = new Color(1f, 1f, 1f, 1f);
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

        if (procZ != null)
            StopCoroutine(procZ);

        gameObject.SetActive(false);
    }

    IEnumerator Zeeng()
    {
        while (true)
        {
            //장애물 찾기 START
            vDir = head.transform.right;

            var item = new List<RaycastHit2D>(Physics2D.RaycastAll(head.transform.position, vDir, 100f));
            // Find returns a default hit when nothing matches, and such a hit converts to false,
            // so the beam keeps last frame's length when no wall lies within 100 units.
            var col = item.Find(hitCol => (hitCol.collider.CompareTag("Wall") || hitCol.collider.CompareTag("Stone")) && !hitCol.collider.gameObject.Equals(ConnectObj));
            if (col)
            {
                // The length is divided by 5.9 to get a scale, so a wall 11.8 units away gives an
                // x scale of 2.
                float len = col.distance / 5.9f;
                Vector3 tScale = rasor.transform.localScale;
                tScale.x = len;
                rasor.transform.localScale = tScale;
            }
            //장애물 찾기 END


            yield return null;

            if (!bCheck)
            {
                // When ConnectObj is null, bCheck is never set and the beam cycles forever.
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
