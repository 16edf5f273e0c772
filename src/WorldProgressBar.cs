/*
 * Shows a world panel's progress as a background image and a fill image. The constructor colours
 * both, sets the starting fill capped at 1 and hides them. Show reveals them after a delay, and
 * UpdateProgress eases the fill to a new value. Both animations are coroutines started on the
 * panel, which also supplies the sounds played as the fill moves and when it reaches full.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WorldProgressBar
{
    Image bgImage;
    Image fillImage;
    UIWorldPanelHandler panel;

    public WorldProgressBar(Color bgColor, Color fillColor, Image bgImage, Image fillImage, float progress, UIWorldPanelHandler panel)
    {
        this.bgImage = bgImage;
        this.fillImage = fillImage;
        this.panel = panel;

        bgImage.color = bgColor;
        fillImage.color = fillColor;
        fillImage.fillAmount = Mathf.Min(progress, 1f);

        SetVisible(false);
    }

    void SetVisible(bool state)
    {
        bgImage.gameObject.SetActive(state);
        fillImage.gameObject.SetActive(state);
    }

    public void Show(float delay, Action callback)
    {
        panel.StartCoroutine(DoShow(delay, callback));
    }

    IEnumerator DoShow(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);

        SetVisible(true);
        callback();
    }

    public void UpdateProgress(float duration, float progress, Action callback)
    {
        panel.StartCoroutine(DoUpdateProgress(duration, Mathf.Min(progress, 1f), callback));
    }

    // Animates the fill to the new progress, with a sound, and another when the bar is full.
    IEnumerator DoUpdateProgress(float duration, float progress, Action callback)
    {
        panel.progressUpdate.PostAudioEvent();

        float from = fillImage.fillAmount;
        float t = 0f;

        while (t < duration)
        {
            fillImage.fillAmount = Mathf.Lerp(from, progress, Easing.ExpoEaseOut(t, 0, 1f, duration));
            // The fill advances one fixed step per physics step. For example, a duration of 0.5 at
            // 0.02 per step gives 25 eased steps before the exact final value is set.
            t += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        fillImage.fillAmount = progress;

        if (progress >= 1f)
        {
            panel.progressComplete.PostAudioEvent();
        }

        if (callback != null)
        {
            callback();
        }
    }
}
