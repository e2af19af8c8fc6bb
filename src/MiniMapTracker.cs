/*
 * Moves a UI minimap marker to follow a world object. Each frame it projects the target through
 * the main camera into the Board rectangle, scales the result and writes it as the marker's
 * anchored position. The marker and its glow show only while the target is active. The loop ends,
 * hiding the marker, once an Enemy or Player target's HP reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniMapTracker : MonoBehaviour
{
    public GameObject Target;
    public GameObject Board;

    UnityEngine.UI.Image img;
    GameObject glow;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<UnityEngine.UI.Image>();
        // Requires a child named glow; Find returns null otherwise, and reading gameObject then
        // throws.
        glow = transform.Find("glow").gameObject;
        StartCoroutine(Tracking());
    }

    IEnumerator Tracking()
    {
        while(true)
        {
            if (Target)
            {
                Vector2 pos = Target.transform.position;
                Vector2 screenpos = Camera.main.WorldToScreenPoint(pos);
                UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(Board.GetComponent<RectTransform>(), screenpos, Camera.main, out screenpos);
                Vector3 b = Board.GetComponent<RectTransform>().TransformPoint(screenpos);
                b.x *= 5.3f;
                b.y *= 5.4f;

                GetComponent<RectTransform>().anchoredPosition = b;
            }
            // 죽었거나, 
            img.enabled = Target.activeInHierarchy;
            glow.SetActive(Target.activeInHierarchy);
            if ((Target.CompareTag("Enemy") && Target.GetComponent<MonsterBase>().info.fHP <= 0) ||
                (Target.CompareTag("Player") && Target.GetComponent<PlayerCtrl>().info.fHP <= 0))
            {
                break;
            }
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
