/*
 * Runs the shop screen. It switches between page bodies and their sub-tabs, which are held as
 * ScrollRects, keeps the coin and ruby labels current, and lights reward badges. Awake registers
 * the singleton and subscribes a once-per-second check of stored reward counts and ad timers,
 * which toggles grouped badge objects. Show turns on the gacha and effect canvases and starts two
 * coroutines: one opens page 1, the other refreshes currency text every frame. Close reverses this
 * and swaps the music. OnBtnPage always re-applies the current nTab through OnBtnSubTab, which
 * repoints the page's ScrollRect content at the chosen tab and updates card-count labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.AI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;

public class ShopPopup : Popup
{
    
 
    /// <summary>
    /// Set in Awake, so it refers to the last ShopPopup that woke.
    /// </summary>
    public static ShopPopup      instance;
    
    public  Text txtCoin, txtRuby;
    public  Sprite tempIcon;
    
    public  List<Sprite> itemicons;
    
    /// <summary>
    /// OnBtnPage reads only element 0 of each array, so every page button shares one on sprite and
    /// one off sprite.
    /// </summary>
    public  Sprite[] btnOn, btnOff;
    /// <summary>
    /// Element 0 is the selected sub-tab sprite and element 1 is the sprite for every other
    /// sub-tab.
    /// </summary>
    public  Sprite[] taponoff;
    /// <summary>
    /// Card icons by index: 0 and 3 are premium and normal weapon cards, 1 and 4 are premium and
    /// normal cloth cards, and 2 is the pet card.
    /// </summary>
    public  Sprite[] sprCard;
    
    
    /// <summary>
    /// nPage indexes both btns and bodys.
    /// </summary>
    public int  nPage;
    /// <summary>
    /// nTab indexes the children of the current body's viewport, and it carries over when the page
    /// changes.
    /// </summary>
    public int  nTab;
    
    public GameObject[] btns;
    public GameObject[] bodys;
    
    
    public GameObject GachaCanvas_Main, EffectCanvas_Main;
    public GameObject[] GachaCanvas, EffectCanvas;
    
    public   GameObject here_post, new_post;
    public GameObject lobbyShopCheck;
    /// <summary>
    /// Each badge array has three slots: slot 0 is the group badge, lit when either slot 1 or slot
    /// 2 is lit.
    /// </summary>
    public GameObject[] rubyCoinChecks;
    public GameObject[] upChecks;
    public GameObject[] equipChecks;
    
    
    void    Awake()
    {
        instance    = this;
        Init();
        // Threshold passed to IsValidShowCheck: a reward with count left becomes showable once its
        // timer span reaches five minutes.
        TimeSpan waitMinute = TimeSpan.FromMinutes(5);
        // Sample over EveryUpdate emits at most once per second rather than every frame, and AddTo
        // ends the subscription when this component is destroyed.
        Observable.Sample(Observable.EveryUpdate(), TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                // 권총뽑기, 리볼버뽑기, 장비 확률업
                bool isGunCheck = IsValidShowCheck(waitMinute, "reward_weapon_leave_count", "reward_normal_gacha_weapon");
                // 후드, 슈트, 의상 확률업
                bool isClothCheck = IsValidShowCheck(waitMinute, "reward_cloth_leave_count", "reward_normal_gacha_cloth");
                // 루비, 코인 체크
                bool isRubyCheck = IsValidShowCheck(waitMinute, "reward_ruby_leave_count", "reward_ruby");
                bool isMoneyCheck = IsValidShowCheck(waitMinute, "reward_coin_leave_count", "reward_coin");
                // 알 부화, 펫 승급체크
                bool isEggCheck = IsValidShowCheck(waitMinute, "reward_petstone_leave_count", "reward_petstone");
                // 스킬 강화체크
                bool isSkillCheck = IsValidShowCheck(waitMinute, "reward_skill_lun_leave_count", "reward_skill_lun");
                
                equipChecks[0].SetActive(isGunCheck || isClothCheck);
                equipChecks[1].SetActive(isGunCheck);
                equipChecks[2].SetActive(isClothCheck);


                rubyCoinChecks[0].SetActive(isRubyCheck || isMoneyCheck);
                rubyCoinChecks[1].SetActive(isRubyCheck);
                rubyCoinChecks[2].SetActive(isMoneyCheck);


                upChecks[0].SetActive(isEggCheck || isSkillCheck);
                upChecks[1].SetActive(isEggCheck);
                upChecks[2].SetActive(isSkillCheck);


                // The lobby badge is lit when any of the six reward checks passes.
                lobbyShopCheck.SetActive(isGunCheck || isClothCheck || isRubyCheck || isMoneyCheck || isEggCheck || isSkillCheck);
            })
            .AddTo(this);
    }

    /// <summary>
    /// 시간 유효성 체크
    /// </summary>
    /// <param name="waTimeSpan">기준이 되는 시간</param>
    /// <param name="countKey">아이템수 키(reward_weapon_leave_count)</param>
    /// <param name="timeKey">유효시간 키(reward_normal_gacha_weapon)</param>
    /// <returns></returns>
    private static bool IsValidShowCheck(TimeSpan waTimeSpan, string countKey, string timeKey)
    {
        // 남은 획득갯수
        var count = ObscuredPrefs.GetInt(countKey);
        // 현재 시간
        var currentTime = CustomADDateUser.Instance.GetSpan(timeKey);
        // Remaining wait is the five-minute base minus the span read for the key. For example, a
        // span of 6 minutes gives -1 minute (ready) and a span of 3 minutes gives +2 minutes (not
        // ready).
        var remainTimeSpan = waTimeSpan - currentTime;
        // A valid ad timer makes the check pass whatever the count and remaining time are.
        var isVaildTime = CustomADDateUser.Instance.IsVaild(timeKey);
        // The check passes when stock remains and the wait is over, or when IsVaild reports true.
        return (count > 0 && remainTimeSpan.TotalSeconds <= 0) || isVaildTime;
    }

    /// <summary>
    /// The lobby state is set before the base popup is shown.
    /// </summary>
    public override void Show()
    {
        AppData.eLobbyState   = AppData.LOBBY_STATE.Lobby_Shop;
        
        for ( var i = 0; i < GachaCanvas.Length; i++ )
            GachaCanvas[i].SetActive(true);
     
        for ( var i = 0; i < EffectCanvas.Length; i++ )
            EffectCanvas[i].SetActive(true);
        
 
        base.Show();

        // Page selection is deferred to a coroutine that first enables the background objects.
        StartCoroutine(EffectOn());
        // Loops without end and rewrites the currency labels on every frame after the first yield.
        StartCoroutine(RefleshCoin());
    }
    
    /// <summary>
    /// Mirrors Show: it hides the canvases, hides the popup, returns the music to the lobby track
    /// and resets the lobby state to main.
    /// </summary>
    public void Close()
    {
        for ( var i = 0; i < GachaCanvas.Length; i++ )
            GachaCanvas[i].SetActive(false);

        for ( var i = 0; i < EffectCanvas.Length; i++ )
            EffectCanvas[i].SetActive(false);
        
        Hide();
        SoundManager.Instance.Stop("bgm_shop_01");
        SoundManager.Instance.Play("bgm_lobi_01");
        AppData.eLobbyState   = AppData.LOBBY_STATE.Lobby_Main;
    }
    
    IEnumerator EffectOn()
    {
        
        transform.Find("bg").gameObject.SetActive(true);
        transform.Find("bg2").gameObject.SetActive(true);
        
        // Page 1 is the page opened on each Show.
        OnBtnPage(1);

        yield return null;
    }
    
    IEnumerator RefleshCoin()
    {
        while (true)
        {
            yield return null;
            
            txtCoin.text    = string.Format("{0}", AppData.nCoin);
            txtRuby.text    = string.Format("{0}", AppData.nRuby);
            
            // The local mail badge follows whether the new-mail object is active in the hierarchy.
            here_post.SetActive(new_post.activeInHierarchy);
        }
    }
    
   
    
    /// <summary>
    /// _page is used directly as an index into bodys, so it must be within range. Only that body is
    /// activated.
    /// </summary>
    public void OnBtnPage(int _page)
    {
        nPage   = _page;
        
        for (int i = 0; i < bodys.Length; i++)
            bodys[i].SetActive(i == nPage);
        
        for (int i = 0; i < btns.Length; i++)
            btns[i].GetComponent<Image>().sprite    = i == nPage ? btnOn[0] : btnOff[0];
        
        
        // Re-applies the previous nTab on the new page; OnBtnSubTab forces it to 0 when that page
        // has one sub-tab or fewer.
        OnBtnSubTab(nTab);
        
        // On the package page, any purchase failure log held by InAppManager is shown as a
        // message.
        if ( _page == 0 )
        {
            if ( InAppManager.Instance.failed_log.Length > 0 )
            {
                MessagePopup.instance.ShowMsg(InAppManager.Instance.failed_log);
            }
        }
    }

    /// <summary>
    /// From package state 2 upward, hides the first row of the package content and lines the other
    /// children up at the first row's position, 303 units apart. Child 1 lands at row x, child 2 at
    /// x+303, child 3 at x+606.
    /// </summary>
    public void RefleshPackagePage()
    {

        if ( (int)AppData.nOpenPackageState >= 2 )
        {
            GameObject page = bodys[0].GetComponent<ScrollRect>().content.gameObject;


            RectTransform nRow      = page.transform.GetChild(0).GetComponent<RectTransform>();
            Vector2 row_pos         = nRow.anchoredPosition;
            nRow.gameObject.SetActive(false);

            for ( int i = 1; i < page.transform.childCount; i++ )
            {
                page.transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(row_pos.x + 303f * (i - 1), row_pos.y);
            }
        }
        
        
    }

    public void RefleshOpenPackage()
    {
        
        

        // Uses whatever content OnBtnSubTab last assigned to page 0's ScrollRect, so only the
        // currently selected package tab is refreshed.
        GameObject page = bodys[0].GetComponent<ScrollRect>().content.gameObject;

        for (int i = 0; i < page.transform.childCount; i++)
        {
            if (page.transform.GetChild(i).gameObject.GetComponent<ShopOpenPackageContent>() != null)
            {
                page.transform.GetChild(i).gameObject.GetComponent<ShopOpenPackageContent>().Reflesh();
            }
        }
    }

    public void RefleshDailyPackage()
    {
        GameObject page = bodys[0].GetComponent<ScrollRect>().content.gameObject;

        for (int i = 0; i < page.transform.childCount; i++)
        {
            if (page.transform.GetChild(i).gameObject.GetComponent<ShopDailyPackageContent>() != null)
            {
                page.transform.GetChild(i).gameObject.GetComponent<ShopDailyPackageContent>().Reflesh();
            }
        }
    }
 
    /// <summary>
    /// Refreshes only the first child of page 5's current content, and only if that child has a
    /// ShopIAPContent.
    /// </summary>
    public void RefleshDelAD()
    {
        GameObject page = bodys[5].GetComponent<ScrollRect>().content.gameObject;
        var go = page.transform.GetChild(0).gameObject;
        if(go.GetComponent<ShopIAPContent>() != null){
			go.GetComponent<ShopIAPContent>().Reflesh();		
		}
    }
    
    public void OnBtnSubTab(int _tab)
    {

        // Tab switching only happens when the viewport has children. Each viewport child is one
        // tab's content panel.
        if ( bodys[nPage].GetComponent<ScrollRect>().viewport.childCount >= 1 )
        {
            GameObject port = bodys[nPage].GetComponent<ScrollRect>().viewport.gameObject;
            GameObject subtaps  = bodys[nPage].transform.GetComponent<RectTransform>().Find("subtaps").gameObject;
            
            
            RectTransform prevContent = bodys[nPage].GetComponent<ScrollRect>().content;
            // A page with one sub-tab button or fewer always uses tab 0, whatever is requested.
            if ( subtaps.transform.childCount > 1 )
                nTab    = _tab;
            else
                nTab    = 0;
                
            
            // The ScrollRect is pointed at the viewport child matching nTab and scrolled back to
            // its origin.
            bodys[nPage].GetComponent<ScrollRect>().content     = port.GetComponent<RectTransform>().GetChild(nTab).gameObject.GetComponent<RectTransform>();
            
            bodys[nPage].GetComponent<ScrollRect>().content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        
            // An empty tab shows a "coming soon" message. The content and nTab go back to the tab
            // that was shown, and the tab visuals are left as they were.
            if ( bodys[nPage].GetComponent<ScrollRect>().content.childCount <= 0 )
            {
                bodys[nPage].GetComponent<ScrollRect>().content     = prevContent;
                // Content panels are viewport children, so the previous panel's sibling index
                // equals its tab number.
                nTab    = prevContent != null ? prevContent.GetSiblingIndex() : 0;
                MessagePopup.instance.ShowMsg("准备中!");
            }
            else
            {
                // Only the selected content panel stays active.
                for (int i = 0; i < port.GetComponent<RectTransform>().childCount; i++)
                    port.GetComponent<RectTransform>().GetChild(i).gameObject.SetActive(i == nTab);
            
                for (int i = 0; i < subtaps.GetComponent<RectTransform>().childCount; i++)
                {
                    // Selected sub-tab gets the on sprite and white text; the others get the off
                    // sprite and half-transparent text.
                    subtaps.GetComponent<RectTransform>().GetChild(i).gameObject.GetComponent<Image>().sprite   = i == nTab ? taponoff[0] : taponoff[1];
                    subtaps.GetComponent<RectTransform>().GetChild(i).gameObject.GetComponentInChildren<Text>().color    = i == nTab ? Color.white : new Color(1,1,1,0.5f);
                }
                
            }
        }
        
        // The card-count panel is looked up whether or not the tab switch above ran.
        Transform extra = bodys[nPage].GetComponent<ScrollRect>().viewport.Find("card");
        
        // 권총,리볼버,후드,의복 카드 갯수
        if ( extra )
        {
            extra.gameObject.SetActive(true);
            Image img1  = extra.transform.Find("img").gameObject.GetComponent<Image>();
            Text txt1  = extra.transform.Find("Text").gameObject.GetComponent<Text>();
            
            // Page 2 shows a premium and a normal card count: weapon cards on tab 0 and cloth
            // cards on tab 1. On other tabs the labels keep their old values.
            if ( nPage == 2 )
            {
                Image img2  = extra.transform.Find("img (1)").gameObject.GetComponent<Image>();
                Text txt2   = extra.transform.Find("Text (1)").gameObject.GetComponent<Text>();
                
                if ( nTab == 0 )
                {
                    img1.overrideSprite = sprCard[0];
                    txt1.text   = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Primium"), AppData.nWeaponCard);
                    img2.overrideSprite = sprCard[3];
                    txt2.text   = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Normal"), AppData.nWeaponNormalCard);
                }
                else if ( nTab == 1 )
                {
                    img1.overrideSprite = sprCard[1];
                    txt1.text   = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Primium"), AppData.nClothCard);
                    img2.overrideSprite = sprCard[4];
                    txt2.text   = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Normal"), AppData.nClothNormalCard);
                }
            }
            else if ( nPage == 3 )
            {
                // Page 3 shows the pet card count, and only on tab 0.
                if ( nTab == 0 )
                {
                    img1.overrideSprite = sprCard[2];
                    txt1.text   = string.Format("{0} x{1}", LocalizedDiscription.GetDiscript("disc_Pet_Card_Title"), AppData.nPetCard);
                }
            }
        }
    }
}
