/*
 * Keeps a label floating 1.5 units above its Parent object and turned to match the main camera's
 * rotation. Its "tolk_s" child is shown only while Parent exists and is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayerMalUI : MonoBehaviour
{
    public GameObject Parent;
    private void Update()
    {
        if (Parent && Parent.activeInHierarchy)
        {
            transform.Find("tolk_s").gameObject.SetActive(true);
            transform.position = Parent.transform.position + new Vector3(0, 1.5f, 0);
            transform.rotation = Camera.main.transform.rotation;
        }
        else if (Parent && !Parent.activeInHierarchy)
        {
            transform.Find("tolk_s").gameObject.SetActive(false);
        }
        else if (Parent == null)
        {
            transform.Find("tolk_s").gameObject.SetActive(false);
        }
    }
    private void OnEnable()
    {
        if (Parent)
        {
            // Places the label on enable, so it is positioned even before the next Update runs.
            transform.position = Parent.transform.position + new Vector3(0, 1.5f, 0);
            transform.rotation = Camera.main.transform.rotation;
        }
    }
}
