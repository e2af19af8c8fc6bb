/*
 * Shows a speech bubble and text above its parent for a set time. Tolk shows both renderers and
 * starts a coroutine that writes the text, waits, then calls Hide. Hide clears the text, hides
 * both renderers and stops any running coroutine. Update re-pins the bubble each frame to the
 * parent's position plus Pin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTolk : MonoBehaviour
{
    [SerializeField]
    CustomTextMesh mesh;

    [SerializeField]
    SpriteRenderer sprRenderer;

    [SerializeField]
    Vector2 Pin = new Vector2(0, 2.25f);

    Coroutine procTolk = null;

    void Start()
    {
        Hide();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 Local = new Vector3(Pin.x, Pin.y, 0f);

        transform.position = transform.parent.position + Local;
    }

    public void Tolk(string _text, float _during)
    {
        sprRenderer.enabled = true;
        mesh.Enabled = true;
        mesh.text = "";

        if (procTolk == null)
            procTolk = StartCoroutine(ProcTolk(_text, _during));
    }

    public void Hide()
    {
        mesh.text = "";
        mesh.Enabled = false;
        sprRenderer.enabled = false;
        if (procTolk != null) {
            StopCoroutine(procTolk);
            procTolk = null;
        }
    }

    IEnumerator ProcTolk(string _text, float _during)
    {
        if (mesh != null) {
            mesh.text = _text;

            yield return new WaitForSeconds(_during);

            Hide();
        }
    }
}
