/*
 * Window that is hidden once Start runs and hides again on Cancel; only Cancel gets a listener in
 * this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherSessionActiveWindowController : MonoBehaviour
{
    private static OtherSessionActiveWindowController instance;
    public Button RetryButton;
    public Button CancelButton;

    public static OtherSessionActiveWindowController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Start, unlike Awake, registers the listener and hides the window, and it runs only if the
    /// object is active.
    /// </summary>
    private void Start()
    {
        CancelButton.onClick.AddListener(() =>
        {
            SetActive(false);
        });
        SetActive(false);
    }

    public void SetActive(bool mode)
    {
        gameObject.SetActive(mode);
    }
}
