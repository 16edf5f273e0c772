/*
 * One level button in a world panel: it shows the deal's number and a fill that is full once the
 * deal has been won, and clicking it starts the deal through GameHandler.InitLevel. Its fill,
 * flash and fade effects run as coroutines stepping by Time.fixedDeltaTime and waiting for each
 * fixed update, and ResetEffects stops them all at once. A hidden dev label can show the deal's id
 * and win count.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIDealInfoPanel : MonoBehaviour
{
    public Button button;
    public Image bgImage;
    public Image progressImage;
    public Image highLightImage;
    public Text dealText;
    public Text devText;
    public Color flashColor = Color.white;

    public BaseDealObject thisDeal;

    private Color textColor;

    // The deal's current stats, empty ones for a deal never won.
    public DealUserStats thisStats
    {
        // A fresh DealUserStats reads the deal's file, and it is not added to DealHandler's list.
        get { return DealHandler.Instance.GetUserStats(thisDeal) ?? new DealUserStats(thisDeal.id); }
    }

    float WonProgress
    {
        get { return thisStats.wins > 0 ? 1f : 0f; }
    }

    public void Init(BaseDealObject deal, World world, int index)
    {
        thisDeal = deal;
        dealText.text = (index + 1).ToString();
        // The label's colour before any flash becomes the colour FlashText returns to.
        textColor = dealText.color;
        devText.gameObject.SetActive(false);
        ResetProgress();
        // thisDeal must be a DealObject for this cast; each call of Init adds another listener.
        button.onClick.AddListener(() => GameHandler.Instance.InitLevel((DealObject)thisDeal));
    }

    public void UpdateProgressPanel(float delay, Action callback = null)
    {
        StartCoroutine(DoUpdateProgress(delay, callback));
    }

    IEnumerator DoUpdateProgress(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);

        float from = progressImage.fillAmount;
        float to = WonProgress;
        float duration = 0.5f;

        for (float t = 0f; t < duration; t += Time.fixedDeltaTime)
        {
            // Example with duration 0.5: at t 0.25 ExpoEaseOut gives 1 - 2^-5, about 0.97 of the
            // way. With a 0.02 step the loop runs 25 times.
            progressImage.fillAmount = Mathf.Lerp(from, to, Easing.ExpoEaseOut(t, 0, 1f, duration));
            yield return new WaitForFixedUpdate();
        }

        // Sets the exact end value, since the loop stops short of the full duration.
        progressImage.fillAmount = to;

        if (callback != null)
        {
            callback();
        }
    }

    public void SetProgressPanel()
    {
        progressImage.fillAmount = WonProgress;
    }

    public void ResetProgress()
    {
        progressImage.fillAmount = 0f;
    }

    public void HighLightPanel()
    {
        StartCoroutine(DoFlash(highLightImage, Color.clear, new Color(1f, 1f, 1f, 0.8f), 0.5f));
    }

    public void FlashText()
    {
        StartCoroutine(DoFlash(dealText, textColor, flashColor, 0.5f));
    }

    // Goes to the flash colour and back to the rest colour.
    IEnumerator DoFlash(Graphic graphic, Color restColor, Color flash, float duration)
    {
        for (float t = 0f; t < duration; t += Time.fixedDeltaTime)
        {
            // The colour starts at the flash colour and moves linearly back toward the rest
            // colour.
            graphic.color = Color.Lerp(flash, restColor, Easing.Linear(t, 0, 1f, duration));
            yield return new WaitForFixedUpdate();
        }

        graphic.color = restColor;
    }

    public void ResetEffects()
    {
        // This also stops a running fill or fade, whose callback then never runs.
        StopAllCoroutines();
        highLightImage.color = Color.clear;
        dealText.color = textColor;
    }

    // Fades the panel out, destroys it and calls back.
    public void DestroyThis(Action callback)
    {
        StartCoroutine(DoDestroy(callback));
    }

    IEnumerator DoDestroy(Action callback)
    {
        Color from = bgImage.color;
        float duration = 0.3f;

        for (float t = 0f; t < duration; t += Time.fixedDeltaTime)
        {
            // Only alpha changes; the colour stays as it was.
            bgImage.color = Color.Lerp(from, new Color(from.r, from.g, from.b, 0f), Easing.Linear(t, 0, 1f, duration));
            yield return new WaitForFixedUpdate();
        }

        // Unity destroys at the end of the frame, so the object still exists while the callback
        // runs.
        Destroy(gameObject);
        callback();
    }

    public void UpdateDevPanel()
    {
        devText.text = thisDeal.id + " wins " + thisStats.wins;
    }

    public void ToggleDevInfo(bool state)
    {
        devText.gameObject.SetActive(state);
        if (state)
        {
            // The text is refreshed only when the label is shown.
            UpdateDevPanel();
        }
    }
}
