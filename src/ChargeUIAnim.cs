using System.Collections;
using UnityEngine;

/// <summary>
/// 돌진 경고 표시 (몬스터의 자식 "ChargeUI") : Fire 하면 fTime 동안 x 길이가 0 에서 fDist 까지 늘었다가 사라진다.
/// </summary>
public class ChargeUIAnim : MonoBehaviour
{
    public float fDist = 1.0f;
    public float fTime = 1.0f;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Fire()
    {
        gameObject.SetActive(true);
        StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        float timer = 0f;
        Vector3 scl = transform.localScale;
        while (timer < fTime)
        {
            scl.x = fDist * (timer / fTime);
            transform.localScale = scl;
            yield return null;
            timer += Time.deltaTime;
        }
        gameObject.SetActive(false);
    }
}
