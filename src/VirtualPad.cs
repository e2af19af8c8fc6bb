using UnityEngine;

/// <summary>
/// 이동 패드 : 누른 방향으로 플레이어가 움직이고, 떼면 멈춘다. 방향 반전 함정(bRev) 중에는 반대로.
/// </summary>
public class VirtualPad : MonoBehaviour
{
    public Vector2 vInput = Vector2.zero;

    public void OnDrag(float _x, float _y)
    {
        if (!enabled)
            return;

        PlayerCtrl.PlayerInfo info = AppData.FindPlayer().GetComponent<PlayerCtrl>().info;
        vInput = new Vector2(_x, _y).normalized;
        info.vMoveDir = info.bRev ? -vInput : vInput;
        info.bMove = vInput != Vector2.zero;
    }

    public void OnPointerUp()
    {
        vInput = Vector2.zero;
        AppData.FindPlayer().GetComponent<PlayerCtrl>().info.bMove = false;
    }
}
