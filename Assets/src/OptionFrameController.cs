/*
 * Highlights option frames by index, with outline colors for selection and help and a pulsing
 * error color. Frames holds one Image per option position, and each method activates or
 * deactivates that frame's object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class OptionFrameController : MonoBehaviour 
{
	public Image[] Frames = new Image[4];

	public void ShowSelect(int index)
	{
		Enable (index);
		Frames [index].color = Colors.SelectedColorOutline;
	}

	public void ShowHelp(int index)
	{
		Enable (index);
		Frames [index].color = Colors.HelpColorOutline;
	}

	public void ShowError(int index)
	{
		StartCoroutine (ShowErrorAsync (index));
	}

	IEnumerator<WaitForEndOfFrame> ShowErrorAsync(int index)
	{
		Enable (index);
		float t = 0;
		var startColor = new Color (1, 1, 1, 0);
        // Over two seconds sin(t·2π) gives two pulses, and Lerp clamps negative values to zero, so
        // at t=0.25 the frame has the full error color and at t=0.75 it is transparent.
        while (t <= 2) {
			Frames [index].color = Color.Lerp(startColor, Colors.ErrorColor, Mathf.Sin(t*2*Mathf.PI));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
        // The frame is hidden once the flash ends.
        Unshow(index);
        yield return new WaitForEndOfFrame ();
	}

	void Enable(int index)
	{
		Frames [index].gameObject.SetActive (true);
	}

	public void Unshow(int index)
	{
		Frames [index].gameObject.SetActive (false);
	}

	public void UnshowAll()
	{
		foreach(var frame in Frames)
		{
			frame.gameObject.SetActive (false);
		}
	}
}
