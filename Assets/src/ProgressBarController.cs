/*
 * Draws a progress bar by setting the Progress rect's width to value times the bar's width.
 * SetActive must run before SetValue because that is when maxSize is read; for example, width 400
 * and value 0.25 give 100.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour
{
    private static ProgressBarController instance;
    public GameObject ProgressBar;
    public RectTransform Progress;
    private RectTransform ProgressBarTransform;
    private float size;
    private float maxSize;
    private float height;

    public static ProgressBarController Instance
    {
        get { return instance; }
    }

    private void OnEnable()
    {
        instance = this;
        ProgressBarTransform = ProgressBar.GetComponent<RectTransform>();
        // Height is taken once from the bar's sizeDelta and reused for every SetValue.
        height = ProgressBarTransform.sizeDelta.y;
    }

    public void SetActive(bool mode)
    {
        ProgressBar.SetActive(mode);
        maxSize = ProgressBarTransform.rect.width;
    }

    public void SetValue(float value)
    {
        size = value * maxSize;
        Progress.sizeDelta = new Vector2(size, height);
    }
}
