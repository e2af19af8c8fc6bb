/*
 * Shows one health bar for a group of bosses. Init writes their localized names, separated by
 * commas, into the name text, shows the panel and starts the Check loop. Each frame, Check scales
 * child h by combined HP over combined max HP, and it hides the panel once combined HP reaches
 * zero. ReCheck stops any running loop and starts a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossHP : MonoBehaviour {
	List<GameObject> Boss;
	GameObject H;
	Coroutine procCheck;
	
	public void Init(List<GameObject> _boss)
	{
		Boss = _boss;
		H = transform.Find("h").gameObject;
		UnityEngine.UI.Text name = transform.Find("name").gameObject.GetComponent<UnityEngine.UI.Text>();

		name.text = "";
		for(int i = 0; i < Boss.Count; i++)
		{
			name.text += LocalizedDiscription.GetDiscript(Boss[i].GetComponent<MonsterBase>().strNameDisc);

			if(i < Boss.Count-1)
				name.text += ", ";
		}	

		this.gameObject.SetActive(true);

		// The loop starts only when none is recorded, so calling Init again while it runs does not
		// start a second one.
		if(procCheck == null)
			procCheck = StartCoroutine(Check());
	}

	public void ReCheck()
	{
		if(procCheck != null)
		{
			StopCoroutine(procCheck);
			procCheck = null;
		}
		
		if(procCheck == null)
			procCheck = StartCoroutine(Check());
	}
	
	IEnumerator Check()
	{
		while(true)
		{
			float hp = 0;
			float maxhp = 0;
			for(int i = 0; i < Boss.Count; i++)
			{
				hp += Boss[i].GetComponent<MonsterBase>().info.fHP;
				maxhp += Boss[i].GetComponent<MonsterBase>().info.fMaxHP;
			}

			// Example: bosses at 50/100 and 0/100 give 50/200, which is an x scale of 0.25.
			float dif = hp / maxhp;
			Vector2 temp = H.transform.localScale;
			temp.x = dif;
			H.transform.localScale = temp;
			
			if(hp <= 0)
				break;

			yield return null;
		}

		this.gameObject.SetActive(false);
	}
}
