/*
 * Registers itself with SurgeryManager whenever enabled. SetText shows the panel, fills its labels
 * from an ExecutionResults and sizes its bar. It then marks forgotten and excess instruments on
 * the instrument tiles through InstrumentsViewController.
 */
using CutChecker.Core;
using UnityEngine;
using UnityEngine.UI;

public class ResultPanelController : MonoBehaviour
{
    public GameObject ResultPanel;
    public Text ProgressText;
    public Text PercentText;
    public Text TimeText;
    public Text CorrectText;
    public Text IncorrectText;
    public Text HelpText;
    public Text ExcessText;
    public Text AddedText;
    public Text Title;
    public RectTransform ProgressBar;
    public RectTransform ProgressBack;

    void OnEnable()
    {
        SurgeryManager.Instance.SetResultPanelController(this);
    }

    public void SetVisible(bool mode)
    {
        ResultPanel.SetActive(mode);
    }

    public void SetText(ExecutionResults results)
    {
        SetVisible(true);
        Title.text = string.Format("Операция \"{0}\" пройдена", results.SurgeryIdentifier.Description); 
        ProgressText.text = string.Format("Шагов выполнено без ошибок и без подсказок: {0}/{1}", results.AccuratelyPerformedActions, results.SurgeryActionsNumber);
        // CorrectnessPercent is a fraction, and the cast truncates: 0.876 becomes "87%".
        PercentText.text = string.Format("{0}%", (int)(results.CorrectnessPercent * 100));
        float v = results.CorrectnessPercent;
        // Bar width is the back's width times the fraction, and the height matches the back.
        ProgressBar.sizeDelta = new Vector2(ProgressBack.rect.size.x * v, ProgressBack.rect.size.y);
        // Only the TimeSpan's Minutes and Seconds components are shown, so 1:05:09 appears as
        // "05:09".
        TimeText.text = string.Format("{0:00}:{1:00}", results.ExecutionTime.Minutes, results.ExecutionTime.Seconds);
        CorrectText.text = results.AccuratelyPerformedActions.ToString();
        IncorrectText.text = results.ActionsWithMistakes.ToString();
        HelpText.text = results.ActionsWithPromptRequested.ToString();
        // A null list shows "-" rather than a count.
        if(results.ExcessInstruments == null)
        {
            ExcessText.text = "-";
        }
        else
        {
            ExcessText.text = results.ExcessInstruments.Count.ToString();
        }
        if (results.ForgottenInstruments == null)
        {
            AddedText.text = "-";
        }
        else
        {
            AddedText.text = results.ForgottenInstruments.Count.ToString();
        }

        // Forgotten instruments get the added badge and excess ones the unused badge. Each list is
        // copied because those methods take a List.
        if (results.ForgottenInstruments != null)
            InstrumentsViewController.Instance.SelectAddedInstruments(
			    new System.Collections.Generic.List<CutChecker.Common.Instrument>(results.ForgottenInstruments));
        if (results.ExcessInstruments != null)
            InstrumentsViewController.Instance.SelectUnusedInstruments(
			    new System.Collections.Generic.List<CutChecker.Common.Instrument>(results.ExcessInstruments));
    }

}
