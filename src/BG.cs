/*
 * Keeps the background snapped to a grid that follows the player. Start reads the cell size from
 * the absolute position of child 1. Each frame, the background is placed on the cell that contains
 * the player, and CheckPlayer re-finds the player if it is missing.
 */
using UnityEngine;

public class BG : MonoBehaviour
{
    private GameObject Player;
    private Vector2 moveunit = Vector2.zero;
    private int nbgXidx;
    private int nbgYidx;

    private int nPrevbgXidx = -1;
    private int nPrevbgYidx = -1;
    // Use this for initialization
    void Start ()
	{
        Player = AppData.FindPlayer();

        moveunit.x = Mathf.Abs(transform.GetChild(1).position.x);
        moveunit.y = Mathf.Abs(transform.GetChild(1).position.y);
    }

    public void CheckPlayer()
    {
        if (Player == null)
        {
           Player = AppData.FindPlayer();
        }
    }

    void Update ()
	{
	    if (Player == null)
	        return;
	    // The cast truncates toward zero. With a cell size of 10, x = 25 gives index 2 (background
	    // at 20), and x = -5 gives index 0, so the cell around zero spans -10 to 10.
	    nbgXidx = (int)(Player.transform.position.x / moveunit.x);
		nbgYidx = (int) (Player.transform.position.y / moveunit.y);
		this.transform.position = new Vector3(nbgXidx * moveunit.x, nbgYidx * moveunit.y, 0);
		nPrevbgXidx = nbgXidx;
		nPrevbgYidx = nbgYidx;
		Vector2 dir = Player.GetComponent<PlayerCtrl>().info.vDir;
		bool[] bChecks = new bool[]
		{
			true,
			dir.x < 0 && dir.y > 0,
			dir.y > 0,
			dir.x > 0 && dir.y > 0,
			dir.x < 0,
			dir.x > 0,
			dir.x < 0 && dir.y < 0,
			dir.y < 0,
			dir.x > 0 && dir.y < 0
		};
	}
}
