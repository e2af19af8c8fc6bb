/*
 * Gives the player 3 MP on contact, capped at 10, then hides and reappears after fReSpawnTimer
 * within 5 units of its start point.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MPDrink : StageObjBaseCtrl
{
    public float fReSpawnTimer = 10f;

    Vector2 oriPos;

    #region UNITY LOGIC
    void Start()
    {
        oriPos = transform.position;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.Play("sfx_stage_drink_01");
            var obj = collision.gameObject;
            // For example, 9 MP becomes min(10, 12) = 10.
            obj.GetComponent<PlayerCtrl>().info.nMP = Mathf.Min(10, (int)obj.GetComponent<PlayerCtrl>().info.nMP + 3);
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(AutoReSpwanProc());
        }
    }

    IEnumerator AutoReSpwanProc()
    {
        yield return new WaitForSeconds(fReSpawnTimer);

        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<BoxCollider2D>().enabled = true;
        // The offset is measured from the recorded start point, so the position does not drift
        // over many respawns.
        transform.position = new Vector3(oriPos.x + Random.Range(-5f, 5f), oriPos.y + Random.Range(-5f, 5f), 0f);
    }
    #endregion
}
