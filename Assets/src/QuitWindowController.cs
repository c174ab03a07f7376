/*
 * Quit confirmation: Yes loads the Description screen and switches the canvas to authorization
 * without hiding this window, and No hides it.
 */
using Assets.Scripts.Enums;
using UnityEngine;
using UnityEngine.UI;

public class QuitWindowController : MonoBehaviour
{
	public Text Message;
	public Button Yes;
	public Button No;
	private static QuitWindowController instance;

    public static QuitWindowController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
		Yes.onClick.AddListener (() => {
			ScreenLoader.Instance.LoadScreen(Screens.Description);
			CanvasSwitcher.Instance.EnableAutorization ();
		});	
		No.onClick.AddListener (() => {
			SetActive(false);
		});
        // The window starts hidden.
        gameObject.SetActive(false);
    }

    public void SetActive(bool mode)
    {
        gameObject.SetActive(mode);
    }
}
