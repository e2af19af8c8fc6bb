/*
 * Sprite minimap marker. Each frame it scales the target's world position by fixed per-axis
 * factors into local space and toggles itself and its glow with the target's active state. It
 * deactivates once an Enemy or Player target's HP is zero or less.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniMapTracker_S : MonoBehaviour
{
    public GameObject Target;
    public GameObject Board;

    SpriteRenderer img;
    GameObject glow;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<SpriteRenderer>();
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
                Vector2 screenpos = new Vector2(pos.x * 0.068359375f, pos.y * 0.068055555f);
                
                // A target at (10, 10) maps to about (0.684, 0.681), which divided by 1.4 becomes
                // roughly (0.488, 0.486).
                transform.localPosition = screenpos / 1.4f;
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
