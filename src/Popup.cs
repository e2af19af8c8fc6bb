/*
 * Base for pop-up panels: Init moves the panel to the origin and hides it, while Show and Hide
 * toggle the GameObject and keep bEnable equal to its active state.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
    public bool bEnable = true;

    public void Init()
    {
        transform.localPosition = Vector3.zero;
        transform.position = Vector3.zero;
        if(gameObject.GetComponent<RectTransform>())
        {
            // Only UI objects carry a RectTransform, so their anchored position is reset too.
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }

        Hide();
    }

    public virtual void Close()
    {
        Hide();
    }

    public void Hide()
    {
        if(gameObject != null)
        {
            gameObject.SetActive(false);
            bEnable = false;
        }        
    }
    public virtual void Show()
    {
        if(gameObject != null)
        {
            gameObject.SetActive(true);
            bEnable = true;
        }
    }
}
