/*
 * Draws the stage combo count as digit sprites next to a hit icon and plays a short pop animation.
 * View splits AppData.nComboInStage into decimal digits, puts sprNums[digit] on the first slots of
 * liNums and hides the rest, then starts Pump. Pump fades in the child Images through ColAnim
 * while scaling the object up and back to one. procPump blocks overlapping pumps, and OnDisable
 * resets it together with the scale and colors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class ComboView : MonoBehaviour {

    public List<GameObject> liNums = new List<GameObject>();


    public Sprite[] sprNums;

    Coroutine procPump = null;
    public void View()
    {
        int _combo = AppData.nComboInStage;

        if (_combo > 0)
        {
            Transform _hitIcon = transform.Find("hit");
            _hitIcon.gameObject.SetActive(true);

            // For example, 305 gives three digits. GetSplitNum returns them ones first as [5,0,3],
            // so liNums[0] shows 5 and liNums[2] shows 3.
            int _count = GetNumCount(_combo);
            
            List<int> _nums = GetSplitNum(_combo, _count);

            // When there are more digits than slots in liNums, only the lowest digits are shown.
            for (int i = 0; i < liNums.Count; i ++)
            {
                if(i < _count)
                {
                    // sprNums must hold a sprite for each index from 0 to 9.
                    Sprite _spr = sprNums[_nums[i]];

                    liNums[i].SetActive(true);
                    liNums[i].GetComponent<Image>().sprite = _spr;
                    liNums[i].GetComponent<RectTransform>().sizeDelta = _spr.textureRect.size;
                }
                else
                {
                    liNums[i].SetActive(false);
                }
            }
            PumpAnim();
        }
        else
        {
            for (int i = 0; i < liNums.Count; i++)
            {
                liNums[i].SetActive(false);
            }

            Transform _hitIcon = transform.Find("hit");
            _hitIcon.gameObject.SetActive(false);
        }
    }

    public void PumpAnim()
    {
        // A new combo during a running pump does not restart it; the running pump finishes its
        // curve.
        if (procPump == null)
            procPump = StartCoroutine(Pump());
    }

    void OnDisable()
    {
        // Deactivation stops running coroutines, so settle the pump state here.
        procPump = null;
        gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        Image[] sprs = gameObject.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < sprs.Length; ++i) sprs[i].color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// The do-while counts at least one digit, so 0 returns 1. 305 loops three times, with _r going
    /// 30, 3, 0.
    /// </summary>
    int GetNumCount(int _num)
    {
        int _r = _num;
        int _count = 0;
        do
        {
            _count++;
            _r /= 10;
        } while (_r > 0);

        return _count;
    }

    List<int> GetSplitNum(int _num, int _count)
    {
        List<int> _list = new List<int>();
        int _value = _num;
        for (int i =0; i < _count; i ++)
        {
            _list.Add(_value % 10);
            _value /= 10;
            // Stops once no digits remain. With _count from GetNumCount, this coincides with the
            // loop bound.
            if (_value == 0) break;
        }

        return _list;
    }

    IEnumerator ColAnim()
    {
        float timer = 0f;
        float mtimer = .18f;
        Color start = new Color(1, 1,1, 0);
        Color end = new Color(1, 1, 1, 1);

        // GetComponentsInChildren without true skips inactive children, so only the shown digits,
        // the icon and this object's own Image fade.
        Image[] sprs = gameObject.GetComponentsInChildren<Image>();
        while(timer < mtimer)
        {

            // Alpha goes from 0 to 1 over 0.18 s. The final loop sets it to exactly 1 because the
            // last frame's ratio stays below 1.
            Color _col = Color.Lerp(start, end, timer / mtimer);

            for (int i = 0; i < sprs.Length; ++i)
                sprs[i].color = _col;
            
            yield return null;

            timer += Time.deltaTime;
        }
        for (int i = 0; i < sprs.Length; ++i) sprs[i].color = end;
    }

    IEnumerator Pump()
    {
        float timer = 0f;
        float mtimer = .08f;
        Vector3 start = new Vector3(.8f, .8f, 1f);
        Vector3 end = new Vector3(1.75f, 1.75f, 1f);

        // The fade runs as its own coroutine alongside the scale and is not awaited.
        StartCoroutine(ColAnim());

        timer = 0f;
        mtimer = .08f;
        // Scale rises from 0.8 to 1.75 over 0.08 s, then falls back to 1 over 0.1 s. That is about
        // 0.18 s in total, matching the fade length.
        while (timer < mtimer)
        {
            gameObject.GetComponent<RectTransform>().localScale = Vector3.Lerp(start, end, timer / mtimer);
            yield return null;

            timer += Time.deltaTime;
        }
        gameObject.GetComponent<RectTransform>().localScale = end;

        timer = 0f;
        mtimer = .1f;

        while (timer < mtimer)
        {
            gameObject.GetComponent<RectTransform>().localScale = Vector3.Lerp(end, Vector3.one, timer / mtimer);
            yield return null;

            timer += Time.deltaTime;
        }
        gameObject.GetComponent<RectTransform>().localScale = Vector3.one;

        // Cleared at the end so the next View can start a new pump.
        procPump = null;
    }

}
