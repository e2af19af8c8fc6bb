/*
 * Animates one pooled damage number. Fire or SAFire places it at its parent and jumps it upward
 * with a random sideways offset using DOTween. It then sets the text and style, fades alpha to
 * zero, and returns the object to the pool after a delay. Critical hits and SAFire take their own
 * size, range, jump and color values from the inspector fields. Update turns the text to face the
 * camera each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class DamageFont : MonoBehaviour
{
    [SerializeField]
    MeshRenderer mesh = null;

    [SerializeField]
    TextMesh meshText;

    [Space]
    public float fDuring = 0.4f;

    [Space]
    public float characterSize = 1.0f;

    public float criticalCharacterSize = 2.0f;
    public float fireCharacterSize = 1.0f;

    [Space]
    public float horizontalRange = 0.25f;

    public float criticalHorizontalRange = 0.25f;
    public float fireHorizontalRange = 0.75f;

    [Space]
    public float height = 1.0f;

    public float criticalHeight = 1.0f;

    [Space]
    public float jumpPower = 0.5f;

    public float criticalJumpPower = 0.5f;
    public float fireJumpPower = 0.5f;

    [Space]
    public Color normalColor = Color.white;
    public Color criticalColor = Color.red;
    public Color fireColor;

    /// <summary>
    /// Extra hold after the tween ends; with fDuring at 0.4, the object is freed 0.7 s after
    /// firing.
    /// </summary>
    const float fWait = 0.3f;
    void Start()
    {
        if (mesh == null) mesh = gameObject.GetComponent<MeshRenderer>();
        if (meshText == null) meshText = gameObject.GetComponent<TextMesh>();
        if (cam == null) cam = Camera.main;
        mesh.sortingLayerName = "UIs";
        mesh.sortingOrder = 0;
    }

    private void Update()
    {
        // Copying the camera's rotation keeps the text facing the view.
        transform.rotation = cam.transform.rotation;
    }

    Camera cam = null;

    public void Fire(float _damage, bool _critical, ObjectPool _pool)
    {
        float _range = _critical ? criticalHorizontalRange : horizontalRange;
        // For example, a range of 0.25 gives a sideways offset between -0.25 and 0.25 units.
        float _h = UnityEngine.Random.Range(-_range, _range);


        // Resetting to the parent first makes each reuse from the pool start at the target rather
        // than where the last jump ended.
        transform.position = transform.parent.position;

        float _height = _critical ? criticalHeight : height;
        float _jump = _critical ? criticalJumpPower : jumpPower;
        Vector3 jumpPos = transform.position
            + _height * Vector3.up // 수직잼프
            + Vector3.right * _h // 수평이동
            ;

        // One jump of height _jump over fDuring seconds, landing _height above and _h beside the
        // start.
        transform.DOJump(jumpPos, _jump, 1, fDuring);
        if (meshText != null)
        {
            // {0:0} rounds to a whole number, so 12.6 shows as 13.
            meshText.text = string.Format("{0:0}", _damage);
            meshText.characterSize = _critical ? criticalCharacterSize : characterSize;
            meshText.color = _critical ? criticalColor : normalColor;
        }

        // Only alpha is tweened. Reassigning the color above is what restores alpha on a reused
        // object.
        DOTween.ToAlpha(() => meshText.color, c => meshText.color = c, 0f, fDuring);

        StartCoroutine(AutoDispose(_pool));
    }

    public void SAFire(float _damage, ObjectPool _pool)
    {
        // SAFire has no critical variant: it uses the normal height with the fire-specific size,
        // range, jump and color.
        meshText.characterSize = fireCharacterSize;

        float _range = fireHorizontalRange;
        float _h = UnityEngine.Random.Range(-_range, _range);


        transform.position = transform.parent.position;

        float _height = height;
        float _jump = fireJumpPower;
        Vector3 jumpPos = transform.parent.position
            + _height * Vector3.up // 수직잼프
            + Vector3.right * _h // 수평이동
            ;

        transform.DOJump(jumpPos, _jump, 1, fDuring);
        if (meshText != null)
        {
            meshText.text = string.Format("{0:0}", _damage);
            meshText.color = fireColor;
        }

        DOTween.ToAlpha(() => meshText.color, c => meshText.color = c, 0f, fDuring);

        StartCoroutine(AutoDispose(_pool));
    }

    IEnumerator AutoDispose(ObjectPool _pool)
    {
        yield return new WaitForSeconds(fWait + fDuring);
        // Free hands the object back to the pool once the jump and fade are over.
        _pool.Free(gameObject);
    }


}
