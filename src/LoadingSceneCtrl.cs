/*
 * Shows a random background, then runs two coroutines side by side: one pulses the alpha of two
 * texts, the other loads the scene named in AppData.strNextScene in the background. The gauge
 * shows load progress, and the new scene is only allowed to activate once the gauge is full.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingSceneCtrl : MonoBehaviour {

    public Sprite[] sprBGs;
    public Image bg;
    public Image gage;
    public Text txt1, txt2;

    private void Start() {
        bg.overrideSprite = sprBGs[Random.Range(0, sprBGs.Length)];
        StartCoroutine(Anim());
        StartCoroutine(Loading());
    }

    private IEnumerator Anim() {
        float deg = 0F;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (true) {
            yield return wait;
            // The angle grows by 360 degrees per second of unscaled time. Since |sin| repeats
            // every 180 degrees, the texts fade in and out twice per second.
            deg += (180F * 2) * Time.unscaledDeltaTime;
            float alpha = Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad));
            Color col = new Color(1F, 1F, 1F, alpha);
            txt1.color = col;
            txt2.color = col;
        }
    }

    private IEnumerator Loading() {
        // Waits one frame before starting the load.
        yield return null;
        var async = SceneManager.LoadSceneAsync(AppData.strNextScene);
        // With activation held back, progress stops at 0.9 and isDone stays false until this flag
        // is set to true.
        async.allowSceneActivation = false;
        float timer = 0F, fill = 0F;
        
        while (!async.isDone) {
            yield return null;
            timer += Time.deltaTime;
            // The gauge shows the fill value worked out on the previous pass.
            gage.fillAmount = fill;
            
            if (async.progress < 0.9F) {
                fill = Mathf.Lerp(0F, 1F, async.progress);

                if (fill >= async.progress) {
                    timer = 0F;
                }
            } else {
                // Lerp clamps timer to 1, so fill is exactly 1 one second after progress reaches
                // 0.9. For example, at timer 0.5 with fill 0.9, fill becomes 0.95.
                fill = Mathf.Lerp(fill, 1F, timer);

                if (fill == 1F) {
                    async.allowSceneActivation = true;
                }
            }
        }
    }
}
