/*
 * Base for boss cinematics, where subclasses supply the before-battle and after-battle actions and
 * this class holds the scene actors plus a loading image used for fades. The stage overload of
 * SetActors fills StartFont and the BossHPs array. The tutorial overload sets a single BossHP and
 * leaves StartFont null. FadeAction later shows the loading image after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BossCinematic : MonoBehaviour
{
    public bool bStopAction_After;

    protected GameObject FadeActor;
    protected GameObject Player;
    protected GameObject[] Monsters;
    protected GameObject StartFont;
    protected GameObject[] BossHPs;

    protected MainSceneCtrl main;
    protected StageBuilder builder;
    protected GameObject BossHP;

    protected TutorialSceneCtrl tutorial;
    protected TutorialBuilder tutobuilder;

    public bool bNoTalkAndCinematic;

    public abstract void ActionBeforeBattle();
    public abstract void ActionAfterBattle();

    // Use this for initialization
    void Start ()
    {
        GameObject goCanvas = GameObject.FindObjectOfType<Canvas>().gameObject;
        if (goCanvas != null)
        {
            // The fade image is SafeArea/imgLoading under the first Canvas found, so FadeAction
            // needs Start to have run first.
            FadeActor = goCanvas.transform.Find("SafeArea").Find("imgLoading").gameObject;
        }
    }

    public virtual void SetStopAction()
    {
        // The base version only clears the global stop flag; subclasses may override it.
        AppData.bBossStopAction = false;
    }

    public void SetActors(GameObject _player, GameObject[] _monsters,
        GameObject _start, GameObject[] _bosshp, MainSceneCtrl _main, StageBuilder _builder)
    {
        Player = _player;
        Monsters = _monsters;
        StartFont = _start;
        BossHPs = _bosshp;
        main = _main;
        builder = _builder;
    }

    public void SetActors(GameObject _player, GameObject[] _monsters, GameObject _bosshp, TutorialSceneCtrl _main, TutorialBuilder _builder)
    {
        Player = _player;
        Monsters = _monsters;
        StartFont = null;
        BossHP = _bosshp;
        tutorial = _main;
        tutobuilder = _builder;
    }

    public void FadeAction(float _delay)
    {
        StartCoroutine(ProcFadeAction(_delay));
    }

    IEnumerator ProcFadeAction(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        // The image is activated before its UIColorAction plays, after waiting _delay seconds.
        FadeActor.SetActive(true);
        FadeActor.GetComponent<UIColorAction>().Play(true);
    }
}
