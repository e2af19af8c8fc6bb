/*
 * Plays the player's death sequence. Init stores the player, plays a dying sound and starts a
 * coroutine. That coroutine shows a localized speech bubble over the player's screen position
 * while the camera zooms in and then pans there. It then plays an explosion animation from this
 * object's first child and fades the bubble out over 1.5 seconds. Finally it saves app data and
 * shows the fail popup.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class PlayerDieAnim : MonoBehaviour
{
    public GameObject diemal;
    public GameObject font;
    private GameObject Player;
    public void Init(GameObject _player)
    {
        Player = _player; SoundManager.Instance.Play("sfx_character_dying_01");
        StartCoroutine(Anim());
    }
    private IEnumerator Anim()
    {
        Vector2 prevPos = Player.transform.position;
        StartCoroutine(ZoomAndMove(prevPos));
        diemal.SetActive(true);
        diemal.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_PlayerDie_Dialog");

        Vector2 newPosVal = Camera.main.WorldToScreenPoint(prevPos);
        Vector2 anchorPos = Vector2.zero;
        // Maps the player's screen point into the bubble parent's local space. If the mapping
        // fails, the bubble keeps its previous anchored position. The 25 added below lifts it
        // above the player.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(diemal.transform.parent.gameObject.GetComponent<RectTransform>(), newPosVal, Camera.main, out anchorPos))
        {
            diemal.GetComponent<RectTransform>().anchoredPosition = anchorPos + new Vector2(0, 25);
        }
        yield return new WaitForSeconds(1.0f);
        GameObject exp = transform.GetChild(0).gameObject;
        exp.SetActive(true);
        exp.transform.position = Player.transform.position;
        exp.GetComponent<Animator>().Play("PlayerDieAnim");
        // The wait below uses the length reported by layer 0 of the explosion animator.
        float expTime = exp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        CanvasGroup CG = diemal.GetComponent<CanvasGroup>();
        CG.alpha = 1;
        CG.DOFade(0, 1.5f).OnComplete(() =>
        {
            diemal.SetActive(false);
        });
        // The bubble fade runs alongside this wait, since DOFade is not awaited.
        yield return new WaitForSeconds(expTime);
        exp.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        // Data is saved before the fail popup appears.
        AppData.Save();
        FailMsgPopup.instance.Show();
    }
    private IEnumerator ZoomAndMove(Vector2 center)
    {
        Camera.main.GetComponent<CamCtrl>().ZoomIn(1.5f);
        yield return new WaitForSeconds(1);
        Camera.main.GetComponent<CamCtrl>().MoveTo(center, 1, true);
    }
}
