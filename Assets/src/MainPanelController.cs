/*
 * Dims or clears a panel overlay by changing only the alpha of its RawImage: Enable sets 0.5,
 * Disable sets 0, and red, green and blue stay as they were.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPanelController : MonoBehaviour
{
    private static MainPanelController instance;
    public GameObject Panel;
    private RawImage image;

    public static MainPanelController Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
        // Panel must carry a RawImage, and Enable or Disable before Awake would have no image to
        // change.
        image = Panel.GetComponent<RawImage>();
    }

    public void Enable()
    {
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0.5f);
    }

    public void Disable()
    {
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
    }
}
