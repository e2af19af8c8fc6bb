/*
 * Fades the circle's sprite in over fMaxTimer_1 seconds and holds it for fStopTime if that is
 * positive. It then fades out over fMaxTimer_2 and ends fully transparent. The timers are public
 * fields, so each circle can be tuned separately.
 */
using System.Collections;
using UnityEngine;

public class MagicCircle : MonoBehaviour
{
	public float fMaxTimer_1 = 0.1f;
	public float fMaxTimer_2 = 0.5f;
	public float fStopTime = 0f;

	Coroutine procAnim = null;

	public void Fire()
	{
		// A second Fire restarts the fade from transparent instead of running two fades on one
		// sprite.
		if (procAnim != null)
		{
			StopCoroutine(procAnim);
			procAnim = null;
		}

		if (procAnim == null)
			procAnim = StartCoroutine(Anim());
	}

	IEnumerator Anim()
	{
		SpriteRenderer spr = GetComponent<SpriteRenderer>();

		Color start = new Color(1f, 1f, 1f, 0f);
		Color end = new Color(1f, 1f, 1f, 1f);

		float timer_1 = 0f;
		float timer_2 = 0f;

		while (timer_1 < fMaxTimer_1)
		{
			spr.color = Color.Lerp(start, end, timer_1 / fMaxTimer_1);
			yield return null;
			timer_1 += Time.deltaTime;
		}

		if (fStopTime > 0f)
			yield return new WaitForSeconds(fStopTime);

		while (timer_2 < fMaxTimer_2)
		{
			// The fade-out runs the same lerp in reverse, from opaque back to transparent.
			spr.color = Color.Lerp(end, start, timer_2 / fMaxTimer_2);
			yield return null;
			timer_2 += Time.deltaTime;
		}

		spr.color = start;

		// Marks the animation as finished so Fire starts a fresh one.
		procAnim = null;
	}
}
