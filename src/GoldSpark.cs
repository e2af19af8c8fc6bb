/*
 * Pulses the alpha of a child named "glow" forever. Init finds that child and restarts the pulse,
 * replacing any pulse it started before.
 */
using System.Collections;
using UnityEngine;

public class GoldSpark : MonoBehaviour
{
    private SpriteRenderer glow;

    private Coroutine procSpark;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    public void Init()
    {
        glow = transform.Find("glow").gameObject.GetComponent<SpriteRenderer>();

        if (procSpark != null)
        {
            StopCoroutine(procSpark);
        }
        procSpark = StartCoroutine(Spark());        
    }

    IEnumerator Spark() {
        float maxDigree = Random.Range(1.25f, 2.5f);
        // Each pulse spans 180° and lasts maxDigree seconds; for example, a value of 2 gives 90°
        // per second.
        float speed = 180 / maxDigree;
        float deg = 0;

        while (true)
        {
            glow.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));

            yield return null;
            deg += speed * Time.deltaTime;
        }
    }

}
