using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스킬 버튼의 재사용 대기 표시 ("Cool", "Cool (1)"). nState 가 RUN(2) 이면 쓸 수 있다.
/// Off 는 표시만 숨기고 시간은 계속 잰다 (프리셋마다 따로).
/// </summary>
public class SkillCooltime : MonoBehaviour
{
    public enum STATE { NONE = 0, COOL = 1, RUN = 2 }

    public int nState = (int)STATE.RUN;
    public Image imgCool;                   // fillAmount 로 남은 시간
    public Text txtCool;                    // 남은 초

    Coroutine procCool;

    public void CoolDown(float _time)
    {
        if (procCool != null)
            StopCoroutine(procCool);
        procCool = StartCoroutine(ProcCool(_time));
    }

    IEnumerator ProcCool(float _time)
    {
        nState = (int)STATE.COOL;
        float timer = _time;
        while (timer > 0f)
        {
            imgCool.fillAmount = timer / _time;
            txtCool.text = string.Format("{0:0}", Mathf.Ceil(timer));
            yield return null;
            timer -= Time.deltaTime;
        }
        imgCool.fillAmount = 0f;
        txtCool.text = "";
        nState = (int)STATE.RUN;
        procCool = null;
    }

    public void On()
    {
        imgCool.enabled = true;
        txtCool.enabled = true;
    }

    public void Off()
    {
        imgCool.enabled = false;
        txtCool.enabled = false;
    }
}
