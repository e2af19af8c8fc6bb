/*
 * Plays sound for the whole game across scenes. Each serialized clip gets its own AudioSource
 * keyed by clip name, and every public call looks up that name and silently does nothing when it
 * is unknown. Start runs Init, adds a CustomSoundSource, and then registers default base volumes
 * through it, filed as BGM or SFX by each source's loop flag. FadeIn and FadeOut run volume ramps
 * as coroutines tracked per clip, so a new fade on a clip cancels any fade already running on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their own Start; a later instance
    /// overwrites it.
    /// </summary>
    public static SoundManager Instance;
    public GameObject oriSoundPrefab;
    void SetDefaultSoundVolume()
    {
        // SetOriginalVolume skips names with no matching clip, so entries here have no effect
        // unless the clip is in liClips.
        SetOriginalVolume("sfx_character_basic_attack_01", 0.3f);       // 기본공격
        SetOriginalVolume("sfx_pet_basic_attack_01", 0.6f);             // 기본공격
        SetOriginalVolume("sfx_pet_fairy_heal_01", 0.8f);
        SetOriginalVolume("sfx_character_blink_01", 0.3f);             // 회피
        SetOriginalVolume("sfx_character_dying_01", 1.0f);          // 폭사
        SetOriginalVolume("bgm_title_01", 1.00f);                       // 타이틀
        SetOriginalVolume("bgm_stage_01", 1.00f);                       // 스테이지 BGM
        SetOriginalVolume("bgm_stage_02", 1.00f);                       // 스테이지 BGM
        SetOriginalVolume("sfx_mon_die_01", 0.65f);              // 몬스터 사망
        SetOriginalVolume("bgm_lobi_01", 1.00f);                       // 로비
        SetOriginalVolume("bgm_shop_01", 0.70f);                     // 상점
        SetOriginalVolume("bgm_stage_choice_01", 0.50f);           // 스테이지 선택
        SetOriginalVolume("sfx_button_basic_01", 0.40f);           // 버튼
        SetOriginalVolume("sfx_stage_count_number_01", 0.40f);
        SetOriginalVolume("sfx_stage_count_text_01", 0.40f);
        SetOriginalVolume("bgm_skillshop_01", 0.70f);           // 스킬샵 BGM
        SetOriginalVolume("sfx_character_skill_01", 0.40f);           //주인공 스킬 발동
        SetOriginalVolume("sfx_stage_cooltime_on_01", 0.45f);           // 펫 스킬 준비
        SetOriginalVolume("sfx_daily_enter_01", 0.70f);       //매일매일 체험
        SetOriginalVolume("sfx_character_hurt_01", 0.4f);       //주인공 피격 1
        SetOriginalVolume("sfx_character_hurt_02", 0.4f);       //주인공 피격 2
        SetOriginalVolume("sfx_character_hurt_03", 0.4f);       //주인공 피격 3
        SetOriginalVolume("sfx_mon_attack_dia_01", 0.4f);       //몬스터 공격 1-1
        SetOriginalVolume("sfx_mon_attack_dia_02", 0.4f);       //몬스터 공격 1-2
        SetOriginalVolume("sfx_mon_attack_one_01", 0.4f);       //몬스터 공격 2-1
        SetOriginalVolume("sfx_mon_attack_one_02", 0.4f);       //몬스터 공격 2-2
        SetOriginalVolume("sfx_mon_attack_stick_01", 0.4f);       //몬스터 공격 3-1
        SetOriginalVolume("sfx_mon_attack_stick_02", 0.4f);       //몬스터 공격 3-2
        SetOriginalVolume("sfx_mon_cut_01", 0.4f);       //몬스터 추가공격 - 자르기
        SetOriginalVolume("sfx_mon_dash_01", 0.4f);       //몬스터 추가공격 - 돌진
        SetOriginalVolume("sfx_mon_scissors_01", 0.28f);       //몬스터 추가공격 - 가위자국
        SetOriginalVolume("sfx_mon_scratch_01", 0.4f);       //몬스터 추가공격 - 할퀴기
        SetOriginalVolume("sfx_mon_spin_01", 0.4f);       //몬스터 추가공격 - 회전 돌진
        SetOriginalVolume("sfx_mon_suicide_count_01", 0.28f);       //몬스터 추가공격 - 자폭
        SetOriginalVolume("sfx_mon_laser_01", 0.4f);       //몬스터 추가공격 - 레이저
        SetOriginalVolume("sfx_mon_laser_loop_02", 0.4f);       //몬스터 추가공격 - 레이저 루프

        SetOriginalVolume("sfx_stage_warning_01", 0.4f);
        SetOriginalVolume("sfx_stage_fail_01", 0.4f);       //게임 오버

        SetOriginalVolume("sfx_stage_attribute_steel_break_01", 0.4f);       //철 박살남
        SetOriginalVolume("sfx_stage_attribute_stone_break_01", 0.4f);       //돌 박살남
        SetOriginalVolume("sfx_stage_attribute_wood_break_01", 0.4f);       //나무 박살남

        SetOriginalVolume("sfx_skill_water_icebolt_01", 0.8f);       //얼음 1
        SetOriginalVolume("sfx_skill_water_frost_field_01", 0.8f);       //얼음 2
        SetOriginalVolume("sfx_skill_water_ice_arrow_01", 0.8f);       //얼음 3
        SetOriginalVolume("sfx_skill_water_shield_break_01", 0.8f);       //얼음 4
        SetOriginalVolume("sfx_skill_water_shield_werden_01", 0.8f);       //얼음 5
        SetOriginalVolume("sfx_skill_electric_ball+chain_01", 0.8f);
        SetOriginalVolume("sfx_skill_electric_blast_01", 0.8f);
        SetOriginalVolume("sfx_skill_electric_bolt_01", 0.8f);

        SetOriginalVolume("sfx_basic_attack_reload_01", 0.2f);
    }

    void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Order matters: SetOriginalVolume acts only on names already in dicSources and only when
        // a CustomSoundSource exists, so Init and AddComponent must both come before
        // SetDefaultSoundVolume.
        Init();
        gameObject.AddComponent<CustomSoundSource>().Init();
        SetDefaultSoundVolume();
        DontDestroyOnLoad(gameObject);
    }
    [SerializeField]
    List<AudioClip> liClips = new List<AudioClip>();

    /// <summary>
    /// There is one AudioSource per clip name, so a clip plays only one instance at a time and
    /// calling Play again restarts it.
    /// </summary>
    Dictionary<string , AudioSource> dicSources = new Dictionary<string , AudioSource>();

    /// <summary>
    /// Running fade coroutines are keyed "&lt;name&gt;_fadein" or "&lt;name&gt;_fadeout". An entry
    /// is not removed when its fade finishes; only the next fade on that clip replaces it.
    /// </summary>
    Dictionary<string , Coroutine> dicEffects = new Dictionary<string , Coroutine>();
    public void Init()
    {
        // The empty-dictionary guard makes repeat calls harmless. Without it, each call would add
        // another AudioSource per clip, and Add would throw on the existing names.
        if (dicSources.Count == 0)
        {
            for (int i = 0; i < liClips.Count; i++)
            {
                AudioClip clip = liClips[i];

                AudioSource source = this.gameObject.AddComponent<AudioSource>();
                source.clip = clip;
                source.volume = 1.0f;
                source.playOnAwake = false;

                // Any clip whose name contains "bgm" anywhere (case-sensitive) loops, such as
                // "bgm_stage_01"; all others play once.
                if (clip.name.IndexOf("bgm") > -1)
                    source.loop = true;
                else
                    source.loop = false;

                // Two clips with the same name make Add throw, which ends Init partway through the
                // list.
                dicSources.Add(clip.name , source);
            }
        }
    }

    public void SetOriginalVolume(string _name, float _volume)
    {
        if (true == dicSources.ContainsKey(_name))
        {
            AudioSource source = dicSources[_name];

            CustomSoundSource sd = this.gameObject.GetComponent<CustomSoundSource>();
            if(null != sd)
            {
                // The BGM or SFX category comes from the current loop flag, so calling Loop on a
                // clip beforehand changes which volume list it joins.
                if (true == source.loop)
                    sd.SetBGMVolume(_name, _volume);
                else
                    sd.SetSFXVolume(_name, _volume);
            }
        }
    }
    public void SetVolume(string _name , float _volum)
    {
        if(true == dicSources.ContainsKey(_name))
        {
            // Sets the AudioSource volume directly rather than going through CustomSoundSource.
            dicSources[_name].volume = _volum;
        }
    }

    public float GetVolume(string _name)
    {
        if (true == dicSources.ContainsKey(_name))
            return dicSources[_name].volume;

        // -1 signals an unknown name, since AudioSource volumes are never negative.
        return -1.0f;
    }

    public void Play(string _name)
    {
        if(true == dicSources.ContainsKey(_name))
        {
            dicSources[_name].Play();
        }
    }

    public void Loop(string _name , bool _loop)
    {
        if (true == dicSources.ContainsKey(_name))
        {
            dicSources[_name].loop = _loop;
        }
    }

    public void PlayDelay(string _name, float _delay)
    {
        if (true == dicSources.ContainsKey(_name))
        {
            dicSources[_name].PlayDelayed(_delay);
        }
    }

    public void Stop(string _name)
    {
        if (true == dicSources.ContainsKey(_name))
        {
            dicSources[_name].Stop();
        }
    }

    public bool IsPlaying(string _name)
    {
        // Returns false both for unknown names and for sources that are not playing.
        if (true == dicSources.ContainsKey(_name))
            return dicSources[_name].isPlaying;

        return false;
    }

    /* volume을 startvol~endvol로 length시간
     * startvol : volume for start
     * endvol : volume for end
     * length : length for player
     */
    public void FadeIn(string _name, float _startvolume, float _endvolume, float _length = -1.0f, Action _after = null, Action _before = null)
    {
        if (true == dicSources.ContainsKey(_name))
        {
            AudioSource source = dicSources[_name];

            string fadein = string.Format("{0}_fadein", _name);
            string fadeout = string.Format("{0}_fadeout", _name);

            // Both fade directions are cancelled here, so at most one fade runs per clip and a new
            // fade never competes with an older one.
            if (dicEffects.ContainsKey(fadein) == true)
            {
                StopCoroutine(dicEffects[fadein]);
                dicEffects.Remove(fadein);
            }

            if (dicEffects.ContainsKey(fadeout) == true)
            {
                StopCoroutine(dicEffects[fadeout]);
                dicEffects.Remove(fadeout);
            }

            // _before runs inside this call, because a coroutine executes up to its first yield as
            // soon as it is started.
            Coroutine c = StartCoroutine(ProcFadeIn(source, _startvolume , _endvolume, _length, _after, _before));

            dicEffects.Add(fadein, c);
        }
    }
    public void FadeOut(string _name, float _startvolume, float _endvolume, float _length = -1.0f, Action _after = null, Action _before = null)
    {
        if (true == dicSources.ContainsKey(_name))
        {
            AudioSource source = dicSources[_name];

            string fadein = string.Format("{0}_fadein", _name);
            string fadeout = string.Format("{0}_fadeout", _name);

            if (dicEffects.ContainsKey(fadein) == true)
            {
                StopCoroutine(dicEffects[fadein]);
                dicEffects.Remove(fadein);
            }

            if (dicEffects.ContainsKey(fadeout) == true)
            {
                StopCoroutine(dicEffects[fadeout]);
                dicEffects.Remove(fadeout);
            }

            Coroutine c = StartCoroutine(ProcFadeOut(source, _startvolume, _endvolume, _length, _after, _before));

            dicEffects.Add(fadeout, c);
        }
    }

    IEnumerator ProcFadeIn(AudioSource _source, float _startvolume, float _endvolume, float _length = -1.0f, Action _after = null, Action _before = null)
    {

        if (null != _before)
            _before();

        yield return null;

        float curTime = _source.time;
        float clipLen = _source.clip.length;

        float timer = 0.0f;
        // The fade lasts the clip time left, capped by _length unless _length is the -1 sentinel.
        // For example, a 120 second clip at 30 seconds fades over 2 seconds with _length 2, or
        // over 90 with _length -1.
        float mTimer = clipLen - curTime;

        //입력된 볼륨값 입력
        float start_volum = _startvolume;
        float end_volum = _endvolume;

        if (-1.0f != _length)
            mTimer = Mathf.Min(_length, mTimer);

        _source.volume = start_volum;

        // If the duration is zero or negative, the loop is skipped and the volume jumps straight
        // to the end value.
        while(timer < mTimer)
        {
            yield return null;
            timer += Time.deltaTime;

            // Lerp clamps its factor to 1, so a last frame that overshoots mTimer still lands
            // exactly on end_volum.
            _source.volume = Mathf.Lerp(start_volum, end_volum, timer / mTimer);
        }

        _source.volume = end_volum;

        if (null != _after)
            _after();

    }

    /// <summary>
    /// Follows the same steps as ProcFadeIn; only the start and end volumes passed in decide
    /// whether the fade goes up or down.
    /// </summary>
    IEnumerator ProcFadeOut(AudioSource _source, float _startvolume, float _endvolume, float _length = -1.0f, Action _after = null, Action _before = null)
    {

        if (null != _before)
            _before();

        yield return null;

        float curTime = _source.time;
        float clipLen = _source.clip.length;

        float timer = 0.0f;
        float mTimer = clipLen - curTime;

        //입력된 볼륨값 입력
        float start_volum = _startvolume;
        float end_volum = _endvolume;

        if (-1.0f != _length)
            mTimer = Mathf.Min(_length, mTimer);

        _source.volume = start_volum;

        while (timer < mTimer)
        {
            yield return null;
            timer += Time.deltaTime;

            _source.volume = Mathf.Lerp(start_volum, end_volum, timer / mTimer);
        }

        _source.volume = end_volum;

        // _after runs only when the fade completes; a fade cancelled by a later FadeIn or FadeOut
        // never calls it.
        if (null != _after)
            _after();

    }
}
