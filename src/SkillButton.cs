/*
 * Drives one skill icon in the skill popup. Reflesh sets its sprite, material, lock, cover and
 * arrow from the saved skill state, and Update keeps the step label current. OnBtnBuyMe moves the
 * popup cursor onto the icon. For a skill at state 0 it opens the unlock popup, whose success
 * callback records the purchase and calls Reflesh again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillButton : MonoBehaviour
{
    //that can be use
    public int[] nCosts;
    public int nMP;
    public int nElem;   //0: 불1:얼음2: 전기 3: 풍
    public int nLevel;
    public float fCooltime;
    public float[] fRatios;

    public string strName = "";
    public string strSkillDisc = "disc_SkillRatio";
    public string strDisc = "";

	void Start ()
    {
        Reflesh();
	}

    public void Reflesh()
    {
        // The icon is the first sprite whose name contains the lower-cased skill name after its
        // first character; a match at index 0 does not count, and no match leaves a null sprite.
        Sprite iconspr = new System.Collections.Generic.List<Sprite>(SkillStates.Instance.skillicons).Find(idx => idx.name.IndexOf(strName.ToLower()) > 0);
        gameObject.SetActive(true);
        gameObject.GetComponent<Image>().overrideSprite = iconspr;
        transform.Find("lock").gameObject.SetActive(false);
        transform.Find("cover").gameObject.SetActive(false);
        transform.Find("arrow").gameObject.GetComponent<Image>().overrideSprite = SkillPopup.instance.sprArrow[1];
        transform.Find("cover").gameObject.GetComponent<Image>().color = new Color(0,0,0, 0.78f);

        // Any state of 1 or more counts as learned; 0 gives the second material, the other arrow
        // and the lock.
        if (AppData.GetSkillState(strName) >= 1)
        {
            gameObject.GetComponent<Image>().material = SkillPopup.instance.matIcon[0];
        }
        else
        {
            gameObject.GetComponent<Image>().material = SkillPopup.instance.matIcon[1];
            transform.Find("arrow").gameObject.GetComponent<Image>().overrideSprite = SkillPopup.instance.sprArrow[0];
            string[] prevNext = new string[]{"", ""};
            if(SkillStates.dicPrevNext.ContainsKey(strName))
            {
                prevNext = SkillStates.dicPrevNext[strName];
            }

            if(strName.Equals("") == false)
            {
                transform.Find("lock").gameObject.SetActive(true);
            }

            // The dark cover appears only when the previous skill named in dicPrevNext is not none
            // and is still at state 0.
            if(prevNext[0].Equals("none") == false && AppData.GetSkillState(prevNext[0]) == 0)
            {
                transform.Find("cover").gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        // Shown as state out of a fixed 5, e.g. state 2 reads (2/5), rebuilt every frame.
        transform.Find("step").Find("Text").gameObject.GetComponent<Text>().text
            = string.Format("({0}/{1})", AppData.GetSkillState(strName), 5);
    }

    public void ProtoSelect()
    {
        SkillPopup.instance.curSelIcon = gameObject;
    }

    public void OnBtnBuyMe()
    {
        SkillPopup.instance.curSelIcon = gameObject;

        //icon의 위치로 cursor를 위치 변경
        SkillPopup.instance.cursor.SetActive(true);
        Vector2 campos = SkillPopup.instance.cursor.GetComponent<RectTransform>().anchoredPosition;
        Vector2 iconpos = gameObject.GetComponent<RectTransform>().anchoredPosition;

        campos.x = iconpos.x;
        campos.y = iconpos.y;
        SkillPopup.instance.cursor.GetComponent<RectTransform>().anchoredPosition = campos;

        if (AppData.GetSkillState(strName) == 0)
        {
            SkillUnLockPopup.instance.icon.overrideSprite = gameObject.GetComponent<Image>().overrideSprite;
            // The unlock price is always the first entry of nCosts.
            SkillUnLockPopup.instance.UnLock(strName, nCosts[0], strDisc, ()=> 
            {
                // The analytics key joins the element chosen by nElem with nLevel, e.g. nElem 1
                // and nLevel 2 give skill_ice_2; an nElem outside 0 to 3 records nothing but still
                // refreshes.
                switch(nElem)
                {
                case 0:
                    CustomFlagUser.Instance.Counting(string.Format("skill_fire_{0}", nLevel));
                    CustomFlagUser.Instance.Counting_Buy(string.Format("skill_fire_{0}", nLevel));
                    break;
                case 1:
                    CustomFlagUser.Instance.Counting(string.Format("skill_ice_{0}", nLevel));
                    CustomFlagUser.Instance.Counting_Buy(string.Format("skill_ice_{0}", nLevel));
                    break;
                case 2:
                    CustomFlagUser.Instance.Counting(string.Format("skill_elec_{0}", nLevel));
                    CustomFlagUser.Instance.Counting_Buy(string.Format("skill_elec_{0}", nLevel));
                    break;
                case 3:
                    CustomFlagUser.Instance.Counting(string.Format("skill_wind_{0}", nLevel));
                    CustomFlagUser.Instance.Counting_Buy(string.Format("skill_wind_{0}", nLevel));
                    break;
                }
                
                Reflesh();
            });
        }

        // The right page opens on every press, whether or not the unlock popup was shown.
        SkillPopup.instance.RightPage();
    }
}
