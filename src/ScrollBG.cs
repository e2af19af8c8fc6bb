/*
 * Scrolls the main texture of this object's material opposite to the player's movement direction,
 * but only while the player is not in auto mode.
 */
using UnityEngine;

public class ScrollBG : MonoBehaviour {

	public float fScrollSpeed = 1f;
	Vector2 offset = Vector2.zero;
	public GameObject player;

	Material mat;

	// Use this for initialization
	void Start () {
		this.gameObject.GetComponent<Renderer>().sortingLayerName = "BG";
		mat = this.gameObject.GetComponent<Renderer> ().material;
	}

	// Update is called once per frame
	void Update ()
	{
		if(!player.GetComponent<PlayerCtrl>().bAuto)
		{
			Vector2 dir = Vector2.zero;
			if(player != null)
			{
				// Only a positive component maps to -1; zero or negative maps to +1. A still
				// player (0, 0) therefore scrolls at (1, 1) times fScrollSpeed per second.
				dir.x = player.GetComponent<PlayerCtrl>().info.vDir.x > 0 ? -1 : 1;
				dir.y = player.GetComponent<PlayerCtrl>().info.vDir.y > 0 ? -1 : 1;
			}

			offset += dir * fScrollSpeed * Time.deltaTime;
			mat.SetTextureOffset("_MainTex", offset);
		}
	}
}
