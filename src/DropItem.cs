/*
 * Plays a half-second pickup arc for a lobby drop, then credits AppData with the reward for its
 * type and returns the object through the lobby scene's drops.Free. GetItem sets up the arc and
 * restarts its coroutine.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class DropItem : MonoBehaviour
{
    public Sprite[] sprs;
    int nWhat;
    /// <summary>
    /// Setting What also swaps the sprite, so every value must index into sprs.
    /// </summary>
    public int What {
        get { return nWhat; }
        set {
            nWhat = value;
            GetComponent<SpriteRenderer>().sprite = sprs[nWhat];
        }
    }

    Vector2 vStart;
    Vector2 vMid;
    Vector2 vEnd;

    GameObject Player;
    GameObject roby;

    Coroutine procCur;
    void Start() {
        Player = AppData.FindPlayer();
        roby = GameObject.Find("RobyScene");
    }

    void Update() {
        if (Player == null) {
            Player = AppData.FindPlayer();
        }
    }

    public void GetItem(int _what = -1) {
        Player = AppData.FindPlayer();
        roby = GameObject.Find("RobyScene");

        What = Random.Range(0, sprs.Length);

        vStart = transform.position;
        // Start and end are the same point, so the item rises toward a control point 2.5 units up
        // and lands where it began.
        vMid = vStart + Vector2.up * 2.5f;
        vEnd = transform.position;

        if (procCur != null) {
            StopCoroutine(procCur);
            procCur = null;
        }

        if (procCur == null) {
            procCur = StartCoroutine(ProcMoveAnim());
        }

        // This is applied after the coroutine starts but still takes effect, because What is read
        // only when the arc ends.
        if (_what != -1) {
            What = _what;
        }

        transform.localScale = Vector3.one * 0.5f;
    }

    IEnumerator ProcMoveAnim() {
        float timer = 0;
        float mtimer = 0.5f;

        while (timer < mtimer) {
            float a = timer / mtimer;
            transform.position = AppData.Bazier_3(a, vStart, vMid, vEnd);
            timer += Time.deltaTime;
            yield return null;
        }

        switch (What) {
            case 0:
            // The int overload excludes the upper bound, so this adds exactly 1.
            AppData.nRuby += Random.Range(1, 2);
            break;
            case 1:
            AppData.nRevolutionStone += Random.Range(1, 2);
            break;
            case 2:
            int amount = 1;
            if (AppData.IsDoubleGold())
            {
                amount += amount;
            }
            AppData.nCoin += amount;
            if (ArchiveDatas.dicArchiveParams.Count > 0)
            {
                ArchiveDatas.dicArchiveParams["coinfromlobby"] += amount;                
            }
            break;
        }

        procCur = null;

        roby.GetComponent<RobySceneCtrl>().drops.Free(gameObject);
    }
}
