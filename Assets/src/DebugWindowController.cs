/*
 * Draws a 50-pixel "X" button in the bottom-right corner that switches the DebugWriter component
 * on this object on and off by flipping isOpen.
 */
using UnityEngine;

/// <summary>
/// Дебаг консоль
/// </summary>
public class DebugWindowController : MonoBehaviour
{
    DebugWriter debugWriter;

    bool isOpen = true;

    private void ChangeState()
    {
        if (isOpen)
        {
            debugWriter.enabled = true;
        }
        else
        {
            debugWriter.enabled = false;
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 50, 50, 50), "X"))
        {
            isOpen = !isOpen;
            ChangeState();
        }
    }

    void OnEnable()
    {
        // The writer is looked up on the same GameObject each time this component is enabled.
        debugWriter = this.GetComponent<DebugWriter>();
    }
}
