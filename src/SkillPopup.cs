/*
 * Runs the skill screen, which has pages of skill buttons, a right-hand detail panel for the
 * selected skill, and a level-up flow that asks for confirmation. Awake registers the singleton,
 * and Update rewrites the coin, rune and ruby labels every frame. Show sets the lobby state and
 * opens page 0; OnBtnPage selects that page's first button, then Show calls RightPage to fill the
 * panel from AppData's skill level and the button's stats. SkillLevelup checks the rune balance
 * and the level-5 cap before asking. On confirmation it plays a particle effect at the skill's
 * grid slot, deducts runes, stores the new level, saves and redraws.
 */
using System;
using System.Collections;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.AI;
using DG.Tweening;

 
public class SkillPopup : Popup
{
    public static SkillPopup     instance;
    
    public GameObject[]     pages;
    
    
    public  int     nCurPage;
    /// <summary>
    /// curSelIcon is the selected skill button's object; while it is null, RightPage leaves the
    /// detail panel hidden.
    /// </summary>
    public  GameObject      curSelIcon, cursor;
    
    
    public  GameObject      Right;
    public  Text    txtCoin, txtRoon, txtRuby;
    
    
    public  Sprite[]    sprBG;
    
    public  RobySceneCtrl       roby;
    
    
    
    public  Sprite[]       btnOn, btnOff;
    public  Sprite[]       sprArrow;
    
    public  GameObject[]    btns;
    public  Material[]      matIcon;
    
    
    public  GameObject      here_post, new_post;
    public  GameObject      EvolutionEffect;
    
    public  Button[]        Btns_Lock;
    
    /// <summary>
    /// True from a confirmed upgrade until its particle effect finishes.
    /// </summary>
    public bool bSkillUpgradeProc;
    
    void    Awake()
    {
        instance    = this;
        Init();
    }
    
    void    Update()
    {
        RefleshData();
    }
    
    
    public override void Show()
    {
        AppData.eLobbyState     = AppData.LOBBY_STATE.Lobby_Skill;
        base.Show();
        
        // OnBtnPage clears the panel and selects the page's first button without drawing it, so
        // the following RightPage call fills the panel.
        OnBtnPage(0);
        
        RightPage();
    }
    
    public override void Close()
    {
        base.Close();
        
        SoundManager.Instance.Stop("bgm_skillshop_01");
        SoundManager.Instance.Play("bgm_lobi_01");
        AppData.eLobbyState     = AppData.LOBBY_STATE.Lobby_Main;
    }
    
    public void RightPage()
    {
        GameObject  org_top = Right.transform.Find("top").gameObject;
        GameObject  org_det = Right.transform.Find("mid").gameObject;
        GameObject  org_btm = Right.transform.Find("btm").gameObject;
        
        org_top.SetActive(false);
        org_det.SetActive(false);
        org_btm.SetActive(false);
        
        if ( curSelIcon != null )
        {
            SkillButton btn = curSelIcon.GetComponent<SkillButton>();
            
            
            int nLev  = AppData.GetSkillState(btn.strName);
        
            
            // A skill at level 0 keeps all three panel sections hidden.
            if ( nLev > 0 )
            {
                org_top.SetActive(true);
                org_det.SetActive(true);
                org_btm.SetActive(true);
                
                // Takes the first icon whose name contains the lowercased skill name past its
                // first character. "icon_fire" matches "fire" at index 5, while "fire_icon" gives
                // 0 and does not match.
                Sprite  spr = SkillStates.Instance.skillicons.ToList().Find(idx =>  { 
                    return idx.name.IndexOf(btn.strName.ToLower()) > 0;
                });
                
                org_top.transform.Find("skill").gameObject.GetComponent<Image>().overrideSprite             = spr;
                org_top.transform.Find("name").gameObject.GetComponent<Text>().text                         = string.Format("{0} (等级{1:00})", LocalizedDiscription.GetDiscript(string.Format("disc_{0}", btn.strName)), AppData.GetSkillState(btn.strName));
                
                org_det.transform.Find("disc").gameObject.GetComponent<Text>().text                         = LocalizedDiscription.GetDiscript(btn.strDisc);
        
                // Level n reads fRatios[n-1] and shows it as a percentage. Level 1 with a ratio of
                // 0.25 shows 25.0%.
                org_det.transform.Find("current").gameObject.GetComponent<Text>().text                      = string.Format("<color=#00fffc>{0}\n{1} : {2:0} / {3} : {4:0.0}\n{5} {6:0.0}%</color>", 
                    LocalizedDiscription.GetDiscript("disc_CurrentSkillLev"), LocalizedDiscription.GetDiscript("disc_ManaCost"),  btn.nMP, 
                    LocalizedDiscription.GetDiscript("disc_CoolTime"), btn.fCooltime, LocalizedDiscription.GetDiscript(btn.strSkillDisc),  btn.fRatios[nLev-1]*100 );
                // The next-level line appears only below the cap of 5 and reads fRatios[nLev], one
                // slot ahead of the current level.
                if ( nLev+1 <= 5 )
                {
                    org_det.transform.Find("next").gameObject.GetComponent<Text>().text                     = string.Format("{0}\n{1} : {2:0} / {3} : {4:0.0}\n{5} {6:0.0}%", 
                        LocalizedDiscription.GetDiscript("disc_NextSkillLev"), LocalizedDiscription.GetDiscript("disc_ManaCost"), btn.nMP,
                        LocalizedDiscription.GetDiscript("disc_CoolTime"), btn.fCooltime, LocalizedDiscription.GetDiscript(btn.strSkillDisc), btn.fRatios[nLev]*100);
                }
                else
                {
                    org_det.transform.Find("next").gameObject.GetComponent<Text>().text                     = "";
                }

                // The upgrade cost for level n is nCosts[n-1], the same entry SkillLevelup
                // charges.
                org_det.transform.Find("levup").Find("cost").gameObject.GetComponent<Text>().text           = string.Format("{0:0}", btn.nCosts[nLev-1]);
                                        
            }
        }
    }
    
    public void UnLockAnim()
    {
        StartCoroutine(UnlockAnim());
    }
    
    /// <summary>
    /// Fades the selected icon's cover from clear to opaque over 0.5 s, then back over 0.5 s. It
    /// then redraws the panel and tells the unlock popup to refresh, so curSelIcon must be set when
    /// this starts.
    /// </summary>
    IEnumerator UnlockAnim()
    {
        float   timer   = 0;
        float   mtimer  = 0.5f;
        
        Color   colStart    = new Color(1,1,1,0);
        Color   colEnd      = new Color(1,1,1,1);
        
        GameObject      cover   = curSelIcon.transform.Find("cover").gameObject;
        Image   img = cover.GetComponent<Image>();
        
        cover.SetActive(true);
        img.color   = colStart;
        
        while ( timer < mtimer )
        {
            yield return null;
            timer += Time.deltaTime;
            img.color   = Color.Lerp(colStart, colEnd, timer/mtimer);
        }
        
        timer   = 0;
        mtimer  = 0.5f;
        while ( timer < mtimer )
        {
            yield return null;
            timer += Time.deltaTime;
            img.color   = Color.Lerp(colEnd, colStart, timer/mtimer);
        }
        
        img.color   = colStart;
        cover.SetActive(false);
        
        
        
        RightPage();
        SkillUnLockPopup.instance.RefleshAfterUnLock();
    }
    
    /// 스킬 업그레이드
    public void SkillLevelup()
    {
        if ( curSelIcon != null )
        {
            SkillButton btn = curSelIcon.GetComponent<SkillButton>();
            
            int nStep = AppData.GetSkillState(btn.strName);
            // Level 1 is charged nCosts[0]. With 500 runes and a cost of 300, the check passes and
            // 200 remain.
            int nCost = btn.nCosts[nStep-1];
        
            if ( (int)AppData.nRoon-nCost >= 0 )
            {
                // Level 5 is the cap; at 5 only the max-upgrade caution is shown.
                if ( nStep+1 <= 5 )
                {
                    string str_lev  = string.Format("{0} {1}级", LocalizedDiscription.GetDiscript(string.Format("disc_{0}", btn.strName)), nStep);
                    string next_lev = string.Format("{0}级", nStep+1);
                    string str      = string.Format(LocalizedDiscription.GetDiscript("disc_SkillLev_Ask"), str_lev, next_lev);

                    MessagePopup.instance.ShowMsg(str,
                        () => 
                        {
                            bSkillUpgradeProc       = true;
                            
                            // nLevel is 1-based, so it maps to pos[0..11] in the effect grid.
                            SkillLevup(btn.nLevel-1);
                            
                            // Runes and level are written and saved before RightPage, so the panel
                            // shows the new level and next cost.
                            AppData.nRoon   = (int)AppData.nRoon-nCost;
                            AppData.SetSkillState(btn.strName, nStep+1);
                            AppData.Save();
                            RightPage();
                        }, null, false);
                }
                else
                {
                    MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"));
                }
            }
            else
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SkillLoon_Caution"));
            }
        }
    }
    
    public void SkillLevup(int _what)
    {
        StartCoroutine(SkillLevupAnim(_what));
    }
    
    
    IEnumerator SkillLevupAnim(int _what)
    {
        // Twelve slots in three rows of four. The middle row runs right to left, so slot 4 sits
        // directly under slot 3.
        Vector2[]   pos = new Vector2[] {
            new Vector2(-316, 143), new Vector2(-147, 143), new Vector2(25, 143), new Vector2(191, 143), 
            new Vector2(191, -(34)),  new Vector2(25, -(34)),  new Vector2(-147, -(34)), new Vector2(-316, -(34)), 
            new Vector2(-316, -(206)),  new Vector2(-147, -(206)),  new Vector2(25, -(206)), new Vector2(191, -(206))};
       
        
        EvolutionEffect.SetActive(true);
        
        GameObject  par = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        
        par.SetActive(true);
        
        par.transform.localPosition  = pos[_what];
        par.GetComponent<ParticleSystem>().Play();
        
        // Waits out the particle system's configured duration before hiding the effect.
        yield return new WaitForSeconds(par.GetComponent<ParticleSystem>().main.duration);
        
        par.SetActive(false);
        
        EvolutionEffect.SetActive(false);
        
        
        // Cleared only here, after the effect, so the flag spans the whole animation.
        bSkillUpgradeProc   = false;
    }
    
    
    public void OnBtnPage(int _page)
    {
        nCurPage    = _page;
        
        for (int i = 0; i < pages.Length; i++)
            pages[i].SetActive(i == nCurPage);
        
        for (int i = 0; i < btns.Length; i++)
            btns[i].GetComponent<Image>().sprite   = i == nCurPage ? btnOn[i] : btnOff[i];
        
        // The background sprite is chosen by page index, so sprBG needs one entry per page.
        transform.Find("bg").gameObject.GetComponent<Image>().overrideSprite   = sprBG[_page];
        
        cursor.SetActive(false);
        
        // Selection is cleared and the panel hidden before the page's first button becomes the new
        // selection. The panel stays hidden until RightPage runs again.
        curSelIcon  = null;
        RightPage();
        
        
        {
            // The first skill button is the first child of the page's first child.
            GameObject    obj     = pages[nCurPage].transform.GetChild(0).GetChild(0).gameObject;
            
            SkillButton   btn     = obj.GetComponent<SkillButton>();
            
            
            curSelIcon  = obj;
        }
    }
    
    
    
    public void OnBtnCurrentSkillSlotReady()
    {
        // Passes the selected skill's name, or an empty string when nothing is selected.
        SkillSelectPopup.instance.strName   = curSelIcon != null ? curSelIcon.GetComponent<SkillButton>().strName : "";
        SkillSelectPopup.instance.Show();
    }
    
    public void RefleshData()
    {
        txtCoin.text    = string.Format("{0}", AppData.nCoin);
        txtRoon.text    = string.Format("{0}", AppData.nRoon);
        txtRuby.text    = string.Format("{0}", AppData.nRuby);
       
        // The mail badge copies the new-mail object's hierarchy state on every frame.
        here_post.SetActive(new_post.activeInHierarchy);
    }
}
