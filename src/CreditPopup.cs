/*
 * Runs a position animation on the credits that the player can skip. Skipping snaps Credit to the
 * animation's end position and closes the popup after a one-second wait.
 */
using System.Collections;
using UnityEngine;

public class CreditPopup : Popup
{
	private void Awake()
	{
		CreditPopup.instance = this;
		this.Init();
	}

	public override void Show()
	{
		this.bSkip = false;
		base.Show();
		this.act.During = 90f;
		this.act.Play(true);
	}

	public void OnBtnSkip()
	{
		this.bSkip = true;
		this.act.Stop();
		this.Credit.GetComponent<RectTransform>().anchoredPosition3D = this.act.End;
		this.AutoClose();
	}

	public void AutoClose()
	{
		base.StartCoroutine(this.ProcAutoClose());
	}

	private IEnumerator ProcAutoClose()
	{
		// WaitForSeconds uses scaled time, so the close is held back while Time.timeScale is 0.
		yield return new WaitForSeconds(1f);
		this.Close();
		yield break;
	}

	public static CreditPopup instance;

	public GameObject Credit;

	public UIPositionAction act;

	private bool bSkip;
}
