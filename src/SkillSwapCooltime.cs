using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스킬 프리셋 교체 버튼의 재사용 대기. nState 가 RUN(2) 이면 바꿀 수 있다.
/// </summary>
public class SkillSwapCooltime : MonoBehaviour
{
    public enum STATE { NONE = 0, COOL = 1, RUN = 2 }

    public int nState = (int)STATE.RUN;
    public Image imgCool;

    public void CoolDown(float _time)
    {
        StartCoroutine(ProcCool(_time));
    }

    IEnumerator ProcCool(float _time)
    {
        nState = (int)STATE.COOL;
        float timer = _time;
        while (timer > 0f)
        {
            imgCool.fillAmount = timer / _time;
            yield return null;
            timer -= Time.deltaTime;
        }
        imgCool.fillAmount = 0f;
        nState = (int)STATE.RUN;
    }
}
