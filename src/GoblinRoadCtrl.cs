/*
 * Runs a goblin boss that walks along its facing direction, fires a regular eight-way ring every
 * few seconds, and runs timed attack patterns read from sequence data. Awake fills six object
 * pools, one per projectile prefab in MyOriBullets, and each Fire coroutine draws from its own
 * pool and releases everything in ActionBeforeDie. ApplyData maps pattern names to attack
 * coroutines and then parses the sequence strings into info.liSeq. NormAttack fires only while
 * procCurrPattern is null, and each attack here sets it back to null when it finishes, so the ring
 * volleys pause while a pattern runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinRoadCtrl : MonsterBase
{
    /// <summary>
    /// Pool for the second prefab, shared by the eight-way ring in FireNorm and the fifteen-bullet
    /// fan in FireWave2.
    /// </summary>
    public ObjectPool b2 = new ObjectPool();
    public ObjectPool b3 = new ObjectPool();
    public ObjectPool b4 = new ObjectPool();
    public ObjectPool booms = new ObjectPool();
    public ObjectPool cocos = new ObjectPool();

    /// <summary>
    /// Pools load asynchronously, so early Alloc calls can return nothing; every Fire method checks
    /// the result and skips that projectile. The prefab indices map in order: Bullets gets index 0,
    /// b2 1, b3 2, b4 3, booms 4, cocos 5.
    /// </summary>
    void Awake( )
    {
        StartCoroutine( Bullets.InitAsync( 50, 10, MyOriBullets[0] ) );
        StartCoroutine( b2.InitAsync( 160, 16, MyOriBullets[1] ) );
        StartCoroutine( b3.InitAsync( 50, 10, MyOriBullets[2] ) );
        StartCoroutine( b4.InitAsync( 30, 10, MyOriBullets[3] ) );
        StartCoroutine( booms.InitAsync( 12, 12, MyOriBullets[4] ) );
        StartCoroutine( cocos.InitAsync( 10, 10, MyOriBullets[5] ) );
    }
    public override void Init( )
    {
        // These boss values are set before base.Init so they are already in place when it runs.
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.5f;

        info.fHP = info.fMaxHP = 800;

        base.Init( );

        ComeAnim( new Func<IEnumerator>[]
        {
            StateMachine,
            CheckGBLRoadState,
            NormAttack
        } );

        SoundManager.Instance.Play( "sfx_boss_01_voice_01" );
    }

    /// <summary>
    /// Stops every coroutine handle recorded in liUsedCoroutines, then clears the list so the
    /// handles are not stopped a second time on a later cancel.
    /// </summary>
    public override void CancelAllState( )
    {
        CancelCurrentState( );

        foreach( Coroutine c in liUsedCoroutines )
        {
            StopCoroutine( c );
        }
        liUsedCoroutines.Clear( );
    }

    /// <summary>
    /// Returns every live projectile from all six pools so nothing this boss fired outlives it.
    /// </summary>
    public override void ActionBeforeDie( )
    {
        Bullets.AllFree( );
        b2.AllFree( );
        b3.AllFree( );
        b4.AllFree( );
        booms.AllFree( );
        cocos.AllFree( );
    }
    /// <summary>
    /// Each sequence string is a comma list of entries like "(name:2.5)": splitting on ':' gives
    /// "(name" and "2.5)", the first character is dropped to get the name, and the text before ')'
    /// is parsed as the duration 2.5. Empty pieces, such as one left by a trailing comma, are
    /// skipped. An entry without ':' or ')' throws.
    /// </summary>
    protected override void MakeMonstersSequence( )
    {
        for( int i = 0; i < LoadData.liSeq.Count; ++i )
        {
            List<string> liStr = new List<string>( LoadData.liSeq[i].Split( ',' ) );
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liFormat = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>( );

            for( int j = 0; j < liStr.Count; ++j )
            {
                if( liStr[j].Length > 0 )
                {
                    string[] splits = liStr[j].Split( ':' );
                    string patternName = splits[0].Substring( 1, splits[0].Length - 1 );
                    // Invariant culture makes "2.5" parse the same on machines whose locale uses a
                    // comma as the decimal mark.
                    float during = float.Parse( splits[1].Substring( 0, splits[1].IndexOf( ')' ) ), System.Globalization.CultureInfo.InvariantCulture );

                    if( dicKorPatterns.ContainsKey( patternName ) )
                    {
                        liFormat.Add( new KeyValuePair<MonsterPattern, ObscuredFloat>( dicKorPatterns[patternName], during ) );
                    }

                    else
                    {
                        // Unknown names still take a slot, with NonePattern, so the listed
                        // durations keep their place in the sequence.
                        liFormat.Add( new KeyValuePair<MonsterPattern, ObscuredFloat>( NonePattern, during ) );
                    }
                }
            }
            info.liSeq.Add( liFormat );
        }
    }
    protected override void ApplyData( )
    {
        if( LoadData.liPattern_Kor.Count >= 0 )
        {
            Dictionary<string, MonsterPattern> dicData = new Dictionary<string, MonsterPattern>( );


            // Both names are registered before MakeMonstersSequence runs, because the parser looks
            // each name up in dicKorPatterns and would map it to NonePattern otherwise.
            dicKorPatterns.Add( "2단부채꼴", ( x ) => { return Attack1( x ); } );
            dicKorPatterns.Add( "코코볼", ( x ) => { return Attack2( x ); } );
            MakeMonstersSequence( );
        }
    }

    /// <summary>
    /// Runs every frame. While a target exists and info.bHumming is set, it moves the boss along
    /// info.vDir at info.fRunSpeed. Scaling by Time.deltaTime keeps the speed in units per second
    /// whatever the frame rate.
    /// </summary>
    IEnumerator CheckGBLRoadState( )
    {
        while( true )
        {

            if( Target != null && info.bHumming )
            {
                transform.position += ( Vector3 )(
                    info.vDir *
                    info.fRunSpeed *
                    Time.deltaTime );
            }

            yield return null;
        }
    }

    /// <summary>
    /// Resets to the idle state by clearing the bools att1 through attN on the Animator, where N is
    /// its parameter count, and restoring the default run speed.
    /// </summary>
    private void IdleMode( )
    {
        int count = GetComponent<Animator>( ).parameterCount;
        Target = GameObject.FindGameObjectWithTag( "Player" );

        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;

        for( int i = 0; i < count; ++i )
        {
            GetComponent<Animator>( ).SetBool( string.Format( "att{0}", i + 1 ), false );
        }
    }

    /// <summary>
    /// One cycle takes 0.6 s of wind-up, then the ring fires, then 0.4 s more before att1 clears,
    /// then a 2 s pause, so about 3 s in all. While a pattern is running, the loop only waits 2 s
    /// and checks again.
    /// </summary>
    IEnumerator NormAttack( )
    {
        while( true )
        {
            if( procCurrPattern == null )
            {
                info.nState = 2;
                GetComponent<Animator>( ).SetBool( "att1", true );

                yield return new WaitForSeconds( 0.6f );

                StartCoroutine( FireNorm( ) );

                yield return new WaitForSeconds( 0.4f );

                GetComponent<Animator>( ).SetBool( "att1", false );
                info.nState = 0;
            }

            yield return new WaitForSeconds( 2.0f );
        }
    }

    /// <summary>
    /// 2단 부채꼴
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator Attack1( float _during )
    {
        info.nState = 2;
        SoundManager.Instance.Play( "sfx_boss_01_01" );
        GetComponent<Animator>( ).SetBool( "att2", true );
        // The direction is captured once so both waves aim the same way even if vDir changes
        // during the 2.5 s pattern.
        Vector2 ori = info.vDir;

        yield return new WaitForSeconds( 0.5f );

        StartCoroutine( FireWave1( ori ) );

        yield return new WaitForSeconds( 1.25f );

        // FireWave1 spends about 1 s firing, so the second wave starts roughly 0.25 s after the
        // first stops.
        StartCoroutine( FireWave2( ori ) );

        yield return new WaitForSeconds( 0.75f );

        GetComponent<Animator>( ).SetBool( "att2", false );
        info.nState = 0;
        procCurrPattern = null;

    }
    /// <summary>
    /// 도넛코코볼
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator Attack2( float _during )
    {
        // The cocoball pattern itself ends after 0.4 s. FireCocoball runs on its own and keeps
        // launching balls for up to 10 × 0.7 = 7 s afterward.
        GetComponentInChildren<BossTolk>( ).Tolk( LocalizedDiscription.GetDiscript( "disc_GBLRoad_Ment2" ), 1.5f );

        info.nState = 2;
        GetComponent<Animator>( ).SetBool( "att3", true );

        yield return new WaitForSeconds( 0.4f );

        StartCoroutine( FireCocoball( ) );

        GetComponent<Animator>( ).SetBool( "att3", false );
        info.nState = 0;
        procCurrPattern = null;
        
    }
    /// <summary>
    /// 워프
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator Attack3( float _during )
    {
        // Random.Range with ints excludes the upper bound, so the boss warps 3, 4 or 5 times.
        int nTelpo = UnityEngine.Random.Range( 3, 6 );

        Vector2 vAreaSize = Vector2.one * 4;
        Rect rcWorld =
            new Rect(
            new Vector2( -1 * 16, -1 * 8 ),
            new Vector2( 32, 16 ) );

        for( int i = 0; i < nTelpo; ++i )
        {
            Vector2 pos =
                    ( Vector2 )( Target.transform.position +
                    new Vector3(
                        UnityEngine.Random.Range( -1 * vAreaSize.x, vAreaSize.x ),
                        UnityEngine.Random.Range( -1 * vAreaSize.y, vAreaSize.y ), 0 ) );

            // Out-of-arena points are clamped onto the 32 × 16 rectangle centred on the origin.
            // For example, a target at x = 15 with an offset of +3 gives x = 18, which is clamped
            // to 16.
            if( !rcWorld.Contains( pos ) )
            {
                pos.x = Mathf.Clamp( pos.x, -16, 16 );
                pos.y = Mathf.Clamp( pos.y, -8, 8 );
            }

            yield return new WaitForSeconds( 0.5f );

            // nState -1 marks the warp. Each warp then takes 0.5 + 0.1 + 0.6 + 0.4 = 1.6 s before
            // the next one.
            info.nState = -1;
            transform.position = pos;

            yield return new WaitForSeconds( 0.1f );

            GetComponent<Animator>( ).SetBool( "att1", true );

            yield return new WaitForSeconds( 0.6f );

            info.nState = 2;
            StartCoroutine( FireTri( ) );

            yield return new WaitForSeconds( 0.4f );

            GetComponent<Animator>( ).SetBool( "att1", false );
        }

        info.nState = 0;
        procCurrPattern = null;
    }
    /// <summary>
    /// 꼬마세번발사
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator Attack4( float _during )
    {
        info.nState = 2;
        Vector2 dir = info.vDir;

        GetComponent<Animator>( ).SetBool( "att3", true );

        // FireBooms (about 2.6 s) and FireMiniBullet (about 2.5 s) are separate coroutines, so
        // they keep firing after this pattern clears its state at 1.2 s.
        StartCoroutine( FireBooms( dir ) );

        yield return new WaitForSeconds( 0.2f );

        StartCoroutine( FireMiniBullet( dir ) );

        yield return new WaitForSeconds( 1.0f );

        GetComponent<Animator>( ).SetBool( "att3", false );
        info.nState = 0;
        procCurrPattern = null;
    }

    IEnumerator FireNorm( )
    {
        SoundManager.Instance.Play( "sfx_boss_01_01" );
        // Eight bullets 45° apart form a full ring, starting from vDir.
        for( int i = 0; i < 8; ++i )
        {
            GameObject bullet = b2.Alloc( );

            if( bullet )
            {
                Vector2 dir = ( Vector2 )( Quaternion.Euler( 0, 0, 45.0f * i ) * ( Vector3 )info.vDir ).normalized;
                // Vector2.Angle only returns 0–180°, so directions pointing downward are mapped to
                // 360 minus the angle. For (0, -1), the angle is 90 and the result is 270°.
                float deg =
                    dir.y > 0 ?
                    Vector2.Angle( Vector2.right, dir ) :
                    360 - Vector2.Angle( Vector2.right, dir );

                bullet.GetComponent<GBLRoad_B>( ).Owner = gameObject;
                bullet.GetComponent<GBLRoad_B>( ).Pool = b2;
                bullet.transform.position = transform.position;
                bullet.transform.rotation = Quaternion.Euler( 0, 0, deg );
                bullet.GetComponent<LinearMovable>( ).velocity = dir * 6;
            }
        }

        yield return null;
    }

    IEnumerator FireWave1( Vector2 _ori )
    {
        float timer = 0;
        float mtimer = 1.0f;
        WaitForSeconds w = new WaitForSeconds( mtimer / 5 );
        // Five directions at 35° steps from +70° to -70° around the captured direction.
        Quaternion[] dirs =
        {
            Quaternion.Euler(0, 0, 70),
            Quaternion.Euler(0, 0, 35),
            Quaternion.Euler(0, 0, 0),
            Quaternion.Euler(0, 0, -35),
            Quaternion.Euler(0, 0, -70),
        };

        // One five-bullet volley goes out every 0.2 s while the accumulated timer stays under 1 s.
        while( timer < mtimer )
        {
            for( int i = 0; i < dirs.Length; ++i )
            {
                GameObject bullet = Bullets.Alloc( );

                if( bullet )
                {
                    Vector2 dir = ( Vector2 )( dirs[i] * ( Vector3 )_ori ).normalized;
                    float deg =
                        dir.y > 0 ?
                        Vector2.Angle( Vector2.right, dir ) :
                        360 - Vector2.Angle( Vector2.right, dir );

                    bullet.GetComponent<GBLRoad_B>( ).Owner = gameObject;
                    bullet.GetComponent<GBLRoad_B>( ).Pool = Bullets;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = Quaternion.Euler( 0, 0, deg );
                    bullet.GetComponent<LinearMovable>( ).velocity = dir * 5.1f;
                }
            }

            yield return w;

            timer += mtimer / 5;
        }
    }

    IEnumerator FireWave2( Vector2 _ori )
    {
        float timer = 0;
        float mtimer = 1.0f;
        WaitForSeconds w = new WaitForSeconds( mtimer / 5 );

        while( timer < mtimer )
        {
            // Offsets of 75 − 10i for i = 0..14 give fifteen bullets from +75° down to −65°, 10°
            // apart.
            for( int i = 0; i < 3 * 5; ++i )
            {
                GameObject bullet = b2.Alloc( );

                if( bullet )
                {
                    Vector2 dir = ( Vector2 )( Quaternion.Euler( 0, 0, 75 - ( 10 * i ) ) * ( Vector3 )_ori ).normalized;
                    float deg =
                        dir.y > 0 ?
                        Vector2.Angle( Vector2.right, dir ) :
                        360 - Vector2.Angle( Vector2.right, dir );

                    bullet.GetComponent<GBLRoad_B>( ).Owner = gameObject;
                    bullet.GetComponent<GBLRoad_B>( ).Pool = b2;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = Quaternion.Euler( 0, 0, deg );
                    bullet.GetComponent<LinearMovable>( ).velocity = dir * 5.1f;
                }
            }

            yield return w;

            timer += mtimer / 5;
        }
    }
    
    IEnumerator FireCocoball( )
    {
        int nBalls = 10;
        float fHummingTime = 1.0f;
        Rect rcWorld = new Rect( new Vector2( -16, -8 ), new Vector2( 32, 16 ) );
        // Any cocoballs still out from a previous cast are recalled first.
        cocos.AllFree( );

        for( int i = 0; i < nBalls; ++i )
        {
            // Gaps of 0.1–0.7 s spread the ten launches over 1 to 7 s.
            yield return new WaitForSeconds( UnityEngine.Random.Range( 0.1f, 0.7f ) );

            GameObject coco = cocos.Alloc( );

            if( coco )
            {
                Rect rcStart = new Rect( ( Vector2 )( transform.position - ( Vector3 )( Vector2.one * -2f ) ), Vector2.one * 4 );
                Vector3 start = new Vector3( UnityEngine.Random.Range( rcStart.xMin, rcStart.xMax ), UnityEngine.Random.Range( rcStart.yMin, rcStart.yMax ), 0 );

                coco.GetComponent<GBLRoadsCoco>( ).owner = gameObject;
                coco.transform.position = transform.position;
                coco.GetComponent<GBLRoadsCoco>( ).start = start;

                // Each goal lands within ±5.5 horizontally and ±3 vertically of the player, and is
                // then clamped into the same arena rectangle used by the warp.
                Vector3 goal =
                    Target.transform.position +
                    new Vector3(
                        UnityEngine.Random.Range( -5.5f, 5.5f ), UnityEngine.Random.Range( -3f, 3f ), 0 );

                if( !rcWorld.Contains( goal ) )
                {
                    goal.x = Mathf.Clamp( goal.x, -16, 16 );
                    goal.y = Mathf.Clamp( goal.y, -8, 8 );
                }

                // The fields are filled before Init, which is called last.
                coco.GetComponent<GBLRoadsCoco>( ).fTimer = fHummingTime;
                coco.GetComponent<GBLRoadsCoco>( ).goal = goal;
                coco.GetComponent<GBLRoadsCoco>( ).Init( );
            }
        }
    }

    /// <summary>
    /// Three bullets at −15°, 0° and +15°. The sprite takes the boss rotation plus the offset,
    /// while the velocity follows info.vDir rotated by the same offset at 4.2 units/s.
    /// </summary>
    IEnumerator FireTri( )
    {
        float[] fRote = { -15, 0, 15 };
        SoundManager.Instance.Play( "sfx_boss_01_01" );
        for( int i = 0; i < 3; ++i )
        {
            GameObject bullet = b4.Alloc( );

            if( bullet )
            {
                bullet.GetComponent<GBLRoad_B>( ).Owner = gameObject;
                bullet.GetComponent<GBLRoad_B>( ).Pool = b4;
                bullet.transform.position = transform.position;
                bullet.transform.rotation = transform.rotation;
                bullet.transform.Rotate( 0, 0, fRote[i] );
                bullet.GetComponent<LinearMovable>( ).velocity =
                    ( Vector2 )(
                    Quaternion.Euler( 0, 0, fRote[i] ) *
                    ( Vector3 )info.vDir ).normalized * 4.2f;
            }
        }

        yield return null;
    }

    IEnumerator FireBooms( Vector2 _dir )
    {
        float[] fRote = { -15, 0, 15 };

        // Four steps place three booms each, at 5, 10, 15 and 20 units out along the three
        // directions, 0.65 s apart, for twelve booms in total.
        for( int a = 0; a < 4; ++a )
        {
            for( int i = 0; i < 3; ++i )
            {
                GameObject boom = booms.Alloc( );

                if( boom )
                {
                    Vector2 ori = ( Vector2 )( Quaternion.Euler( 0, 0, fRote[i] ) * ( Vector3 )_dir ).normalized;

                    boom.GetComponent<GBLRoadsBoom>( ).Pool = booms;
                    boom.GetComponent<GBLRoadsBoom>( ).Owner = gameObject;
                    boom.transform.position = transform.position + ( Vector3 )( ori * 5 * ( a + 1 ) );
                    boom.transform.rotation = transform.rotation;
                    boom.transform.Rotate( 0, 0, fRote[i] );
                    boom.GetComponent<GBLRoadsBoom>( ).Init( );
                }
            }

            yield return new WaitForSeconds( 0.65f );
        }
    }

    IEnumerator FireMiniBullet( Vector2 _dir )
    {
        float[] fRote = { -7.5f, 7.5f };

        // Ten pairs of bullets at ±7.5° from the given direction, one pair every 0.25 s, moving at
        // 3 units/s.
        for( int a = 0; a < 10; ++a )
        {
            for( int i = 0; i < 2; ++i )
            {
                GameObject bullet = b3.Alloc( );

                if( bullet )
                {
                    Vector2 dir = ( Vector2 )( Quaternion.Euler( 0, 0, fRote[i] ) * ( Vector3 )_dir ).normalized;

                    bullet.GetComponent<GBLRoad_B>( ).Owner = gameObject;
                    bullet.GetComponent<GBLRoad_B>( ).Pool = b3;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = transform.rotation;
                    bullet.transform.Rotate( 0, 0, fRote[i] );
                    bullet.GetComponent<LinearMovable>( ).velocity = dir * 3;
                }
            }

            yield return new WaitForSeconds( 0.25f );
        }
    }
}
