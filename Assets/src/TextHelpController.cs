/*
 * Shows hint text on a panel that fades in. SetText turns on the text and the panel and starts a
 * fade from transparent white to the panel's starting colour, while Disable empties and hides
 * both. Registers with SurgeryManager in Awake, which also hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextHelpController : MonoBehaviour
{
    private Text text;
    private Image panel;
    private bool isShow;
    private Color targetColor;

    private void Awake()
    {
        SurgeryManager.Instance.SetTextHelpController(this);
        text = GetComponentInChildren<Text>();
        panel = GetComponent<Image>();
        // The colour set on the panel in the scene becomes the fade target.
        targetColor = panel.color;
        Disable();
    }

    public void SetText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;

        // Repeating the text already shown is ignored, so the fade does not restart.
        if (this.text.text.Equals(text) && isShow)
            return;

        Enable();
        panel.enabled = true;
        StartCoroutine(ShowAsync());
        this.text.text = text;
        isShow = true;
    }

    private IEnumerator ShowAsync()
    {
       Color startColor = new Color(1f,1f,1f,0f);
        float t = 0f;
        while (t <= 0.3f)
        {
            // t*4 reaches 1 at t = 0.25 s, and Lerp clamps, so from then to 0.3 s the panel stays
            // at the target.
            panel.color = Color.Lerp(startColor, targetColor, t*4);
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public void Disable()
    {
        text.text = string.Empty;
        text.enabled = false;
        panel.enabled = false;
        isShow = false;
    }

    public void Enable()
    {
        text.enabled = true;
    }
}
