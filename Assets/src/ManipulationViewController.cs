/*
 * Shows the manipulation screen: a background image the user draws on, with frame-by-frame
 * animations played over it. OnEnable registers the controller with SurgeryManager and caches both
 * RawImages, so SetBackgroundTexture and ShowAnimation must not run before it. ShowAnimation turns
 * drawing off and starts an enumerator over the frames. Update steps that enumerator by each
 * frame's Time and, at the end, shows the stored background and reactivates the LineRecorder.
 * Textures handed in are destroyed when they are replaced, so the controller takes ownership of
 * them.
 */
using Assets.Scripts.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ManipulationViewController : MonoBehaviour
{
    public GameObject Panel;
    public GameObject AnimationPanel;
    public GameObject HelpLineBackgroundPrefab;

    private UnityEngine.UI.RawImage animationImage;
    private UnityEngine.UI.RawImage panelImage;
    private List<AnimationFrame> frames;
    private UI.LineRecorder lineRecorder;

    public bool AnimationIsPlaying;

    private IEnumerator animationEnumerator;
    private AnimationFrame nextFrame;
    private float time;

    private Texture2D texture;

    void Awake()
    {
        lineRecorder = GetComponentInChildren<UI.LineRecorder>();
        // The prefab is passed down so LineRecorder can instantiate the extra help lines beyond
        // the first.
        lineRecorder.HelpLineBackgroundPrefab = HelpLineBackgroundPrefab;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        ProgressBarController.Instance.SetActive(false);
        SurgeryManager.Instance.EnableTextHelp ();
        SurgeryManager.Instance.SetManipulationViewController(this);
        CommonManager.Instance.SetTitle(Titles.Instruments);
        CommonManager.Instance.SelectInventoryButton(false);
        panelImage = Panel.GetComponent<RawImage>();
        animationImage = AnimationPanel.GetComponent<RawImage>();
        animationImage.enabled = false;
        MainPanelController.Instance.Enable();
    }

    void Update()
    {
        if (AnimationIsPlaying)
        {
            animationImage.enabled = true;
            // nextFrame.Time is how long the current frame stays up, since time resets to zero at
            // each change; with Time 0.1 the frame switches on the first Update after more than
            // 0.1 s have accumulated.
            if (nextFrame == null || time > nextFrame.Time)
            {
                if (animationEnumerator.MoveNext()) {
                    nextFrame = animationEnumerator.Current as AnimationFrame;
                    time = 0;
                    // The outgoing frame texture is destroyed, so frame textures can't be reused
                    // after playback.
                    Destroy(animationImage.texture);
                    animationImage.texture = nextFrame.Texture;
                } else {
                    AnimationIsPlaying = false;
                    animationImage.enabled = false;
                    // When playback ends, the stored background returns and the drawing and help
                    // that ShowAnimation turned off are re-enabled, together with the toolbar lock
                    // toggled there.
                    ShowBackgroundTexture();
                    lineRecorder.SetActive(true);
                    lineRecorder.SetHelpActive(true);
                    CommonManager.Instance.SetToolbarLock(true);
                }
            }

            time += Time.deltaTime;
        }
    }

    public void SetBackgroundTexture(Texture2D texture)
    {
        lineRecorder.ClearLine();
        InstrumentsViewController.Instance.ClearDescription();
        InstrumentsViewController.Instance.ResetAllSelections();
        ErrorBackgroundController.Instance.Disable();
        if (texture == null)
        {
            return;
        }

        // A stored texture that was never shown is released before it is replaced.
        if (this.texture != panelImage.texture)
        {
            Destroy(this.texture);
        }
        this.texture = texture;

        // During playback the texture is only stored; Update shows it when the animation ends.
        if (AnimationIsPlaying)
        {
            return;
        }
        ShowBackgroundTexture();
    }

    public void ShowBackgroundTexture()
    {
        // The previous background is destroyed, unless it is the one shown again, so a texture
        // passed in here must not be shared elsewhere.
        if (panelImage.texture != texture)
        {
            Destroy(panelImage.texture);
        }
        panelImage.texture = texture;
    }

    public void ShowAnimation(List<AnimationFrame> frames)
    {
        this.frames = frames;
        animationImage.enabled = true;
        // A call during playback only replaces frames; the running enumerator continues over the
        // list it started on.
        if (!AnimationIsPlaying)
        {
            CommonManager.Instance.SetToolbarLock(false);
            lineRecorder.SetActive(false);
            lineRecorder.SetHelpActive(false);
            animationEnumerator = frames.GetEnumerator();
            AnimationIsPlaying = true;
        }
    }

    public void ShowError()
    {
        lineRecorder.DrawErrorLine();
    }

    public void Close()
    {
        // The reference is dropped here without destroying the texture.
        panelImage.texture = null;
        CursorController.Instance.SetCursor(null);

    }
}
