/*
 * Stretches one lightning segment between two objects every frame. The root sits on start and
 * turns to face end, the "Light" child's x scale grows with the distance, and the "Hit" child sits
 * on end. Fire runs this loop for as long as the object stays active, so start and end must be set
 * before Fire is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChainChild : MonoBehaviour
{
    GameObject Player;
    GameObject Root;
    GameObject Chain;
    GameObject End;

    public GameObject start;
    public GameObject end;
    private void Start()
    {
        Player = AppData.FindPlayer();
        Root = gameObject;
        Chain = Root.transform.Find("Light").gameObject;
        End = Root.transform.Find("Hit").gameObject;
    }
    public void Fire()
    {
        StartCoroutine(Tracking());
    }
    IEnumerator Tracking()
    {
        // Repeats Start's lookups because ChainLighting calls Fire right after SetActive, before
        // Start has run on that object.
        Player = AppData.FindPlayer();
        Root = gameObject;
        Chain = Root.transform.Find("Light").gameObject;
        End = Root.transform.Find("Hit").gameObject;


        while(true)
        {
            Vector2 dir = (end.transform.position - start.transform.position).normalized;

            float angle = 0f;
            // Vector2.Angle has no sign (0 to 180), so directions below the x axis are mirrored:
            // dir (0,-1) gives 90, which becomes 270.
            if(dir.y > 0f)
            {
                angle = Vector2.Angle(dir, Vector2.right);
            }
            else
            {
                angle = 360f - Vector2.Angle(dir, Vector2.right);
            }

            Root.transform.position = start.transform.position;

            Root.transform.rotation = Quaternion.Euler(0f, 0f, angle);

            // Endpoints 15.4 units apart give an x scale of 2.
            float length = Vector2.Distance(start.transform.position, end.transform.position) / 7.7f;
            Vector2 scale = Chain.transform.localScale;
            scale.x = length;
            Chain.transform.localScale = scale;

            End.transform.position = end.transform.position;
            yield return null;
        }
        
    }
}
