using UnityEngine;

/// <summary>
/// 공격 버튼 : 누르고 있는 동안 플레이어가 기본 공격을 한다 (주기는 PlayerCtrl.info.fAttRatio).
/// </summary>
public class VirtualPad_att : MonoBehaviour
{
    public bool bPress = false;

    public void OnPointerDown()
    {
        bPress = true;
    }

    public void OnPointerUp()
    {
        bPress = false;
    }

    void Update()
    {
        GameObject player = bPress ? AppData.FindPlayer() : null;
        if (player != null)
            player.GetComponent<PlayerCtrl>().Attack();
    }
}
