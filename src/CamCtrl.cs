/*
 * Moves the camera's x and y around the player while keeping its z. Update follows the player
 * directly unless a shake, a Stop hold or a MoveTo glide is running; each of those coroutines
 * writes the position itself. ZoomIn separately changes the orthographic size over one second.
 * liWave holds the running shakes, so Update can tell one is active and StopAllWave can end them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CamCtrl : MonoBehaviour
{
	public GameObject Player;
	List<Coroutine> liWave = new List<Coroutine>();

	Coroutine procStop;
	bool bCalc = true;
	bool bStop = false;
	bool bMove = false;

	float fZoom = 1f;

	public void CheckPlayer()
	{
		if (Player == null)
		{
			Player = AppData.FindPlayer();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (Player == null)
		{
			Player = AppData.FindPlayer();
			return;
		}

		// bStop and bMove are set by their coroutines. With bCalc false, the position is written
		// back unchanged, so the camera stays where it is.
		if (liWave.Count == 0 && !(bStop || bMove))
		{
			Vector3 pos = this.transform.position;
			if(bCalc)
				CamPosModulate(ref pos, Player.transform.position);

			this.transform.position = pos;
		}
	}

	public void Stop(Vector2 _to, float _during)
	{
		if(procStop != null)
			StopCoroutine(procStop);

		procStop = StartCoroutine(StopProc(_to, _during));
	}

	//줌인
	public void ZoomIn(float _ratio)
	{
		fZoom = _ratio;
		StartCoroutine(ZoomProc(_ratio));
	}

	//줌인
	IEnumerator ZoomProc(float _ratio)
	{
		float timer = 0f;
		float mtimer = 1f;
		float ori_size = Camera.main.orthographicSize;
		// Dividing the size zooms in for ratios above 1: a size of 5 with a ratio of 2 moves
		// toward 2.5.
		float goal = ori_size / _ratio;

		while (timer < mtimer)
		{
			Camera.main.orthographicSize = Mathf.Lerp( ori_size, goal, timer / mtimer);
			
			yield return null;
			timer += Time.deltaTime;
		}
	}

	/// <summary>
	/// Holds the camera on _to for _during seconds, rewriting the position every frame so nothing
	/// else moves it.
	/// </summary>
	IEnumerator StopProc(Vector2 _to, float _during)
	{
		float timer = 0f;
		float mtimer = _during;
		Vector3 start = this.transform.position;
		Vector3 end = new Vector3(_to.x, _to.y, start.z);
		bStop = true;
		
		while (timer < mtimer)
		{
			Vector3 pos = end;

			CamPosModulate(ref pos, end);
			this.transform.position = pos;
		
			yield return null;
			timer += Time.deltaTime;
		}
		
		bStop = false;
		procStop = null;
	}

	public void MoveTo(Vector2 _to, float _during = 1f, bool _calc = true)
	{
		StartCoroutine(MoveToProc(_to, _during, _calc));
	}

	IEnumerator MoveToProc(Vector2 _to, float _during = 1f, bool _calc = true)
	{
		float timer = 0f;
		float mtimer = _during;
		Vector3 start = this.transform.position;
		Vector3 end = new Vector3(_to.x, _to.y, start.z);
		// bCalc is restored when the glide finishes, so _calc applies only for its duration.
		bool prevCalcmode = bCalc;
		
		bMove = true;
		bCalc = _calc;

		if(bCalc)
			CamPosModulate(ref end, end);

		while (timer < mtimer)
		{
			Vector3 pos = Vector3.zero;
			this.transform.position = Vector3.Lerp(start, end, timer / mtimer);

			pos = this.transform.position;

			this.transform.position = pos;
		
			yield return null;
			timer += Time.deltaTime;
		}
		
		bMove = false;
		bCalc = prevCalcmode;
		
		this.transform.position = end;
	}

	//Wave모두 정지
	public void StopAllWave()
	{
		for(int i = 0; i < liWave.Count; i++)
			StopCoroutine(liWave[i]);

		Vector3 pos = transform.position;
		// Player must be set here; the camera snaps back to it at once.
		CamPosModulate(ref pos, Player.transform.position);
		transform.position = pos;
		liWave.Clear();
	}

	public void Wave(Vector2 _dir, float _power = 0.075f ,float _during = 0.1f )
	{
		if(bStop)
			return;

		// Each shake runs for 0.1 seconds.
		Coroutine proc = StartCoroutine(WaveProc(_dir, _power, 0.1f));

		liWave.Add(proc);
	}
	
	IEnumerator WaveProc(Vector2 _dir,  float _power = 0.075f ,float _during = 0.1f )
	{
		float timer = 0f;
		float mtimer = _during;
		Vector3 pos = this.transform.position;

		if(bStop)
		{
			if(liWave.Count > 0)
				liWave.RemoveAt(liWave.Count - 1);
			yield break;
		}
		
		System.Func<float,float> calcX = null;
		System.Func<float,float> calcY = null;
		
		// Choosing Cos or Sin by sign decides where the offset starts: Cos starts at full power
		// and Sin at zero. An axis with zero direction keeps the value the camera had when the
		// shake began.
		if(_dir.x > 0)
			calcX = Mathf.Cos;
		else if (_dir.x < 0)
			calcX = Mathf.Sin;
		
		if(_dir.y > 0)
			calcY = Mathf.Sin;
		else if (_dir.y < 0)
			calcY = Mathf.Cos;
		
		while (timer < mtimer)
		{
			Vector2 p_pos = Player.transform.position;
			
			if(calcX != null)
				pos.x = p_pos.x + _power * calcX(360 * (timer / mtimer) * Mathf.Deg2Rad);
			if(calcY != null)
				pos.y = p_pos.y + _power * calcY(360 * (timer / mtimer) * Mathf.Deg2Rad);
			
			this.transform.position = pos;
		
			yield return null;
			timer += Time.deltaTime;
		}

		// Shrinks the list, so Update resumes following once every shake has ended.
		if(liWave.Count > 0)
			liWave.RemoveAt(liWave.Count - 1);
	}
	
	/// <summary>
	/// Copies only x and y from ppos and keeps the z of pos, so this never changes the camera's
	/// depth.
	/// </summary>
	public void CamPosModulate(ref Vector3 pos, Vector3 ppos)
	{
		pos.x = ppos.x;
		pos.y = ppos.y;
	}
}
