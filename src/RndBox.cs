/*
 * Animates unlocking a box. UnLockBox resets State to 0 and starts a coroutine that grows the
 * "gage" child's X scale from 0 over one second. It then sets State to 1, fades the second sprite
 * in over 0.5 seconds, and fades both sprites out over one second before hiding the second. Start
 * and OnEnable restore the empty gauge, with the first sprite opaque and the second hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class RndBox : MonoBehaviour
{
    public Sprite[] sprs;
    public System.Action dropanim;
    /// <summary>
    /// Backing field for State: 0 while the gauge is resetting or filling, 1 once the fill loop
    /// ends.
    /// </summary>
    int nState;
    public int State
    {
        set
        {
            nState = value;
        }
        get
        {
            return nState;
        }
    }

    GameObject spr1;
    GameObject spr2;
    GameObject gage;
    GameObject roby;
    Coroutine procCur;
    // Start is called before the first frame update
    void Start()
    {
        State = 0;
        spr1 = transform.Find("spr").gameObject;
        spr2 = transform.Find("spr (1)").gameObject;
        gage = transform.Find("gage").gameObject;

        roby = GameObject.Find("RobyScene");
        gage.transform.localScale = new Vector3(0, 1f, 1);
        spr1.SetActive(true);
        spr2.SetActive(false);
        spr1.GetComponent<SpriteRenderer>().color = Color.white;

    }
    private void OnEnable()
    {
        State = 0;
        spr1 = transform.Find("spr").gameObject;
        spr2 = transform.Find("spr (1)").gameObject;
        gage = transform.Find("gage").gameObject;

        roby = GameObject.Find("RobyScene");
        gage = transform.Find("gage").gameObject;
        transform.Find("gage").localScale = new Vector3(0, 1f, 1);
        spr1.SetActive(true);
        spr2.SetActive(false);
        spr1.GetComponent<SpriteRenderer>().color = Color.white;
    }
    public void UnLockBox()
    {
        State = 0;
        gage.transform.localScale = new Vector3(0, 1f, 1);
        // Each call starts a new coroutine, and procCur keeps only the latest handle.
        procCur = StartCoroutine(ProcUnLock());
    }
    IEnumerator ProcUnLock()
    {
        float timer = 0;
        float mtimer = 1.0f;
        while (timer < mtimer)
        {
            // For example, 0.25 s into the 1 s fill gives rate 0.25, so the gauge is a quarter
            // wide. The loop exits once timer reaches 1, so the last scale set can be slightly
            // under 1.
            float rate = timer / mtimer;
            gage.transform.localScale = new Vector3(rate, 1, 1);
            timer += Time.deltaTime;
            yield return null;
        }
        State = 1;
        spr2.SetActive(true);
        timer = 0;
        mtimer = 0.5f;
        Color colStart = new Color(1, 1, 1, 1);
        Color colEnd = new Color(1, 1, 1, 0);
        while (timer < mtimer)
        {
            var rate = timer / mtimer;
            // Goes from transparent to opaque: 0.25 s into 0.5 s gives alpha 0.5.
            spr2.GetComponent<SpriteRenderer>().color = Color.Lerp(colEnd, colStart, rate);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0;
        mtimer = 1f;
        while (timer < mtimer)
        {
            var rate = timer / mtimer;
            // Both sprites fade from opaque toward transparent together over one second.
            spr1.GetComponent<SpriteRenderer>().color = Color.Lerp(colStart, colEnd, rate);
            spr2.GetComponent<SpriteRenderer>().color = Color.Lerp(colStart, colEnd, rate);
            yield return null;
            timer += Time.deltaTime;
        }
        spr2.SetActive(false);
    }
}
