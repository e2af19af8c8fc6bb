using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the nLevel of the SkillButton on its parent object.
/// </summary>
public class SkillLevel : MonoBehaviour
{
    SkillButton btn = null;
    Text txtLev = null;

	// Use this for initialization
	void Start ()
    {
        // Lookups run once. Parent must have a SkillButton, or Update fails.
        if(txtLev == null)
        {
            btn = gameObject.transform.parent.gameObject.GetComponent<SkillButton>();
            txtLev = GetComponentInChildren<Text>();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        txtLev.text = string.Format("{0}", btn.nLevel);
	}
}
