/*
 * Confirmation window for a new surgery: Yes hides it and calls
 * MenuManager.Instance.StartNewSurgery, No only hides it. SetActive does nothing until Init(true)
 * has been called.
 */
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

public class NewSurgeryWindowController : MonoBehaviour
{
	public Button Yes;
	public Button No;
	private static NewSurgeryWindowController instance;
	private bool isInit;
    public static NewSurgeryWindowController Instance
    {
        get { return instance; }
    }

	public bool IsInit {
		get {
			return isInit;
		}
	}

    private void Awake()
    {
        instance = this;
		Yes.onClick.AddListener (() => {
			SetActive(false);
			MenuManager.Instance.StartNewSurgery();
		});	
		No.onClick.AddListener (() => {
			SetActive(false);
		});
        // Hidden directly here, since SetActive would be ignored before Init.
        gameObject.SetActive(false);
    }

    public void SetActive(bool mode)
    {
        if (isInit)
        {
            gameObject.SetActive(mode);
        }
    }

    public void Init(bool mode)
    {
       isInit = mode;
    }
}
