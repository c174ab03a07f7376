/*
 * Runs once at startup: it quits on screens smaller than 1280×720, caps the frame rate at 15 with
 * vSync, hides every canvas, initialises CommonManager and then destroys its own GameObject.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Enums;
using UnityEngine;

/// <summary>
/// Код, выполняющийся при запуске приложения
/// </summary>
public class MainLoader : MonoBehaviour
{
    void Awake()
    {
        if (Screen.width < 1280 ||
            Screen.height < 720)
        {
            Application.Quit();
        }

        Application.targetFrameRate = 15;
        QualitySettings.vSyncCount = 1;

        // CanvasSwitcher and CommonManager must already have run Awake, since both are reached
        // through their static Instance.
        CanvasSwitcher.Instance.DisableAll();

        CommonManager.Instance.Init();

        Destroy(gameObject);
    }
}
