/*
 * Shows a message at full opacity for 2 real-time seconds, then fades it out over about one
 * second. Each Show increases toastId, so an older fade coroutine sees a different id and stops.
 * It then leaves the newer toast's alpha alone.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour {
    public CanvasGroup canvasGroup;
    public Text text;

    private uint toastId;
    
    private static Toast main;


    private void Awake() {
        main = this;
    }

    private void Begin(string message) {
        text.text = message;
        toastId++;       
        StartCoroutine(FadeOut(toastId));
    }

    private IEnumerator FadeOut(uint id) {
        canvasGroup.alpha = 1;
        yield return new WaitForSecondsRealtime(2);

        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float time = 1;
        while (time > 0 && id == toastId) {
            canvasGroup.alpha = time;
            time -= Time.unscaledDeltaTime;
            yield return wait;
        }
        
        if (id == toastId)
            canvasGroup.alpha = 0;
    }


    public static void Show(string message) {
        main.Begin(message);
    }
}
