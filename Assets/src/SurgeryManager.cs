/*
 * Singleton that sits between the active surgery controller and the surgery views. Questions and
 * answers, clicks and drawn lines go out to surgeryUiController.CurrentSurgeryController. Its
 * feedback (errors, hints, animations, results) comes back through the Show and Prompt methods.
 * Screen positions are mapped into a 0–1000 grid over DrawArea with y pointing down, and hint and
 * error lines are mapped back the same way. The setters must register each view controller before
 * use, and CurrentScreen decides what LoadSurgeryScreen shows.
 */
using UI;
using CutChecker.Common;
using CutChecker.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ImageConvert;
using Assets.Scripts.Enums;
using Assets.Scripts.Data;

public class SurgeryManager
{
    private SurgeryManager()
    {
    }

    private static SurgeryManager instance = new SurgeryManager();
    private Question currentQuestion;
    /// <summary>
    /// Options picked for currentQuestion since the last VerifyAnswer.
    /// </summary>
    private List<Option> currentAnswers = new List<Option>();
    private SurgeryUIController surgeryUiController;
    private QuestionViewController questionViewController;
    private ManipulationViewController manipulationViewController;
    private Instrument currentInstrument = null;
    private LineRecorder lineRecorder;
    public RectTransform DrawArea;
    private ResultPanelController resultPanelController;
    private TextHelpController textHelpController;
    /// <summary>
    /// Set only by Show(mode); GetHelp checks this field, not MenuManager's mode.
    /// </summary>
    private SurgeryControllerMode currentMode;
    private List<Instrument> instrumentList;
    public Screens CurrentScreen = Screens.Test;
    /// <summary>
    /// Stays int.MinValue until a surgery is started from the menu.
    /// </summary>
    public int CurrentSurgeryIndex = int.MinValue;
    private bool isClickManipulation;
    public bool InventoryIsInit = false;
    public List<Instrument> SelectedInstrumentList;
    /// <summary>
    /// Screen to return to when the inventory closes.
    /// </summary>
    private Screens expectedScreen;
    /// <summary>
    /// Copy of the selection taken when the inventory opens, compared with the selection when it
    /// closes.
    /// </summary>
    private List<Instrument> prevInstruments;
    private IEnumerable<Instrument> added;
    private IEnumerable<Instrument> removed;
    /// <summary>
    /// The instrument with Id "hand", taken out of the instrument list by SetInstruments.
    /// </summary>
    public Instrument Hand;
    public static SurgeryManager Instance => instance;

    public void ClearData()
    {
        if (manipulationViewController != null)
            manipulationViewController.Close();
        if (questionViewController != null)
            questionViewController.ClearData();
        currentAnswers = new List<Option>();
    }

    public InventoryViewController inventoryViewController { get; private set; }

    public bool IsClickManipulation => this.isClickManipulation;

    public bool IsInstrumentSelect => this.currentInstrument != null;

    public void SetSurgeryUIController(SurgeryUIController controller)
    {
        surgeryUiController = controller;
    }

    public void SetQuestionViewController(QuestionViewController controller)
    {
        this.questionViewController = controller;
    }

    public void SetManipulationViewController(ManipulationViewController controller)
    {
        this.manipulationViewController = controller;
    }

    public void SetLineRecorder(LineRecorder lineRecorder)
    {
        this.lineRecorder = lineRecorder;
    }

    public void SetResultPanelController(ResultPanelController controller)
    {
        resultPanelController = controller;
    }

    public void SetInventoryViewController(InventoryViewController controller)
    {
        inventoryViewController = controller;
    }

    public void SetTextHelpController(TextHelpController controller)
    {
        textHelpController = controller;
    }

    public void InitInventory()
    {
        // Starts with an empty selection; SetInstruments must have run so the inventory has
        // instruments to list.
        this.SelectedInstrumentList = new List<Instrument>();
        CommonManager.Instance.EnableToolbar(true);
        CommonManager.Instance.SetScrollViewMode(ScrollViewMode.Instrument);
        CommonManager.Instance.SetHelpAccess(false);
        InstrumentsViewController.Instance.ShowInstrumentsPanel(this.SelectedInstrumentList);
        inventoryViewController.SetInstruments(instrumentList);
        inventoryViewController.ShowText();
        InventoryIsInit = true;
    }

    public void ShowInventory(Screens expectedScreen)
    {
        // A copy, not a reference, so later changes to SelectedInstrumentList show up in the diff
        // made by HideInventory.
        this.prevInstruments = new List<Instrument>(this.SelectedInstrumentList);
        CursorController.Instance.SetCursor(null);
        this.textHelpController.Disable();
        InstrumentsViewController.Instance.EnableInventoryMode();
        // CurrentScreen is set before LoadSurgeryScreen because that method picks both the scroll
        // view and the screen from it.
        CurrentScreen = Screens.Inventory;
        LoadSurgeryScreen();
        this.expectedScreen = expectedScreen;
    }

    public void HideInventory()
    {
        CommonManager.Instance.SetTitle(Titles.None);
        inventoryViewController.HideText();
        // Example: opened with {A, B} selected and closed with {B, C} gives added {C} and removed
        // {A}. Except is evaluated lazily, so these sequences are computed whenever they are
        // enumerated.
        this.added = this.SelectedInstrumentList.Except(this.prevInstruments);
        this.removed = this.prevInstruments.Except(this.SelectedInstrumentList);
        this.InventoryUsed(this.added, this.removed);
        // Returns to the screen given to ShowInventory.
        CurrentScreen = expectedScreen;
        LoadSurgeryScreen();
    }

    private void InventoryUsed(IEnumerable<Instrument> added, IEnumerable<Instrument> removed)
    {

        this.surgeryUiController.InventoryUsed(added, removed);
    }

    public bool CanChooseAnswers
    {
        get
        {
            // With several right answers, any number may be picked. With one, picking is open only
            // while nothing is picked: with one answer already chosen the check is 1 < 1, which is
            // false, so AddCurrentAnswer swaps that answer out like a radio button.
            if (currentQuestion.RigthAnswer.Length > 1) return true;
            return this.currentAnswers.Count < currentQuestion.RigthAnswer.Length;
        }
    }

    private int GetAnswerNumberInFullArray(Option option)
    {
        // Linear search with Equals; -1 means the option is not in the question.
        for (var i = 0; i < currentQuestion.Options.Length; i++)
        {
            if (currentQuestion.Options[i].Equals(option))
            {
                return i;
            }
        }

        return -1;
    }

    public void ShowTextQuestion(TextQuestion textQuestion)
    {
        CurrentScreen = Screens.Test;
        // CurrentScreen is set to Test first, so Show loads the question screen even if the
        // inventory was open.
        Show();
        this.textHelpController.Disable();
        // Without a question view the screen is still loaded, but currentQuestion is left as it
        // was.
        if (questionViewController == null) return;
        questionViewController.ClearData();
        currentQuestion = textQuestion;
        var texts = new string[textQuestion.Options.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            texts[i] = textQuestion.Options[i].Text;
        }

        questionViewController.ShowTextQuestion(textQuestion.Text, texts);
    }

    public void ShowQuestionError()
    {
        questionViewController.ShowError();
    }

    public void ShowImageQuestion(ImageQuestion imageQuestion)
    {
        CurrentScreen = Screens.Test;
        Show();
        this.textHelpController.Disable();
        if (questionViewController == null) return;
        questionViewController.ClearData();
        currentQuestion = imageQuestion;
        var sprites = new Sprite[imageQuestion.Options.Length];
        for (int i = 0; i < sprites.Length; i++)
        {
            // Each option image is decoded now, and its stream is closed by the converter.
            sprites[i] = ImageConverter.GetSpriteFromBitmap(imageQuestion.Options[i].Image);
        }

        questionViewController.ShowImageQuestion(imageQuestion.Text, sprites);
    }

    public bool AddCurrentAnswer(int index)
    {
        bool selected = false;
        var option = currentQuestion.Options[index];
        // Picking a chosen option again removes it and returns false; true means it was added.
        if (currentAnswers.Contains(option))
        {
            currentAnswers.Remove(option);
        }
        else
        {
            // At the limit, earlier picks are cleared in both the list and the view before the new
            // one goes in.
            if (!CanChooseAnswers)
            {
                currentAnswers.Clear();
                questionViewController.ClearCheckedAnswers();
            }

            currentAnswers.Add(option);
            selected = true;
        }

        return selected;
    }

    public void VerifyAnswer()
    {
        surgeryUiController.CurrentSurgeryController.Answered(currentAnswers);
        // A new list replaces the old one instead of clearing it, so the list handed to Answered
        // is left untouched here.
        currentAnswers = new List<Option>();
    }

    public void PromptQuestion(Option[] rightAnswer)
    {
        var answerIndeces = new int[rightAnswer.Length];
        for (int i = 0; i < answerIndeces.Length; i++)
        {
            // Right answers not found among the options map to -1.
            answerIndeces[i] = GetAnswerNumberInFullArray(rightAnswer[i]);
        }

        questionViewController.SetHelp(answerIndeces);
    }

    private void EnableLineRecorder(bool mode)
    {
        // Once a recorder is set, turning off always clears the drawn line, but while an animation
        // plays the recorder's on/off state is left unchanged.
        if (lineRecorder == null) return;
        if (!mode)
        {
            lineRecorder.ClearLine();
        }

        if (manipulationViewController.AnimationIsPlaying) return;
        lineRecorder.SetActive(mode);
        lineRecorder.enabled = mode;
    }

    private void EnableHelpLineRecorder(bool mode)
    {
        // Unlike EnableLineRecorder, this needs a registered recorder and does not wait for
        // animations.
        if (!mode)
        {
            lineRecorder.ClearHelpLine();
        }

        lineRecorder.SetHelpActive(mode);
        lineRecorder.enabled = mode;
    }

    public void SetCurrentInstrument(int instrumentIndex)
    {
        // -1 drops the instrument; any other value must index SelectedInstrumentList. The line
        // recorder is on only while an instrument is held.
        if (instrumentIndex == -1)
        {
            currentInstrument = null;
        }
        else
        {
            currentInstrument = this.SelectedInstrumentList[instrumentIndex];
        }

        EnableLineRecorder(currentInstrument != null);
    }

    public void ShowManipulationError()
    {
        manipulationViewController.ShowError();
    }

    public void PrepareManipulation(ManipulationType type)
    {
        if (type == ManipulationType.Click)
        {
            isClickManipulation = true;
        }
        else
        {
            isClickManipulation = false;
        }

        DisableTextHelp();
        this.textHelpController.Disable();
        // Drops the held instrument and clears panel highlights before the manipulation starts.
        InstrumentsViewController.Instance.ChooseInstrument(-1);
        InstrumentsViewController.Instance.ResetAllSelections();
        CurrentScreen = Screens.Manipulation;
        InstrumentsViewController.Instance.EnableManipulationMode();
    }

    public void SetBackgroundImage(global::CutChecker.Common.Image image)
    {
        this.textHelpController.Disable();
        // The image goes through a sprite, and only the sprite's texture is kept.
        var texture = ImageConverter.GetSpriteFromBitmap(image).texture;
        manipulationViewController.SetBackgroundTexture(texture);
        // Both the drawn line and the hint line are cleared for the new background.
        this.lineRecorder.ClearLine();
        this.lineRecorder.ClearHelpLine();
    }

    public void SetInstruments(List<Instrument> instruments)
    {
        foreach (var instrument in instruments)
        { 
            // Stops right after Remove, since changing a List during foreach makes the next step
            // throw. The caller's list is changed and kept by reference; if no hand is found, Hand
            // keeps its earlier value.
            if (instrument.Id.Equals("hand")) {
                this.Hand = instrument;
                instruments.Remove(Hand);
                break;
            }
        }
     
        this.instrumentList = instruments;
    }

    public void ShowInstrumentsPanel()
    {
        InstrumentsViewController.Instance.ResetSelection();
    }

    public void VerifyPoint(Vector2 position)
    {
        // Maps the screen position into a 0–1000 grid over DrawArea, measured from its bottom-left
        // corner lb with y flipped. Example: a 500×400 area gives ratios 2 and 2.5, and a click
        // 125 right of and 100 above lb gives (250, 1000 - 250) = (250, 750).
        float xRatio = 1000 / DrawArea.rect.width;
        float yRatio = 1000 / DrawArea.rect.height;
        // Rect.position is the rect's lower-left corner in local space; it is moved into world
        // space and then to screen pixels.
        var lb = (Vector2)Camera.main.WorldToScreenPoint(
            DrawArea.TransformPoint(DrawArea.rect.position.x, DrawArea.rect.position.y, 0));
        ushort xPoint = (ushort)((position.x - lb.x) * xRatio);
        ushort yPoint = (ushort)(1000 - (position.y - lb.y) * yRatio);
        var point = new _2dPrimitives.Point(xPoint, yPoint);
        // The instrument is saved first because SetCurrentInstrument(-1) clears currentInstrument.
        var instrument = currentInstrument;
        InstrumentsViewController.Instance.ResetAllSelections();
        // Every click uses up the held instrument, so the player must pick it again. It is put down
        // before the click is checked, so that clearing the line does not wipe the error point.
        SetCurrentInstrument(-1);
        surgeryUiController.CurrentSurgeryController.Clicked(point, instrument);
    }

    public void VerifyLine(List<Vector2> points)
    {
        float xRatio = 1000 / DrawArea.rect.width;
        float yRatio = 1000 / DrawArea.rect.height;
        var points2d = new List<_2dPrimitives.Point>();
        _2dPrimitives.Point point;
        var lb = (Vector2)Camera.main.WorldToScreenPoint(
            DrawArea.TransformPoint(DrawArea.rect.position.x, DrawArea.rect.position.y, 0));
        foreach (var p in points)
        {
            // Same mapping as in VerifyPoint, done for every recorded point.
            ushort xPoint = (ushort)((p.x - lb.x) * xRatio);
            ushort yPoint = (ushort)(1000 - (p.y - lb.y) * yRatio);
            point = new _2dPrimitives.Point(xPoint, yPoint);
            points2d.Add(point);
        }

        // The converted points become one polygon for the surgery controller.
        var line = _2dPrimitives.Polygon.MakeWith(points2d);
        var instrument = currentInstrument;
        // As in VerifyPoint, the instrument is put down before the line is checked, so that the
        // results of a last step keep their marks on the tiles.
        InstrumentsViewController.Instance.ResetAllSelections();
        SetCurrentInstrument(-1);
        surgeryUiController.CurrentSurgeryController.LineDrawn(line, instrument);
    }

    public void ShowIncorrect(List<List<Vector2>> points)
    {
        InstrumentsViewController.Instance.ResetAllSelections();
        // Error lines are drawn through the recorder's help layer, which is switched on first.
        this.EnableHelpLineRecorder(true);
        var xRatio = DrawArea.rect.width / 1000;
        var yRatio = DrawArea.rect.height / 1000;
        var drawPoints = new List<List<Vector2>>();
        foreach (var list in points)
        {
            var drawList = new List<Vector2>();
            foreach (var p in list)
            {
                var lb = (Vector2)Camera.main.WorldToScreenPoint(
                    DrawArea.TransformPoint(DrawArea.rect.position.x, DrawArea.rect.position.y, 0));

                // Inverse of the click mapping: with a 500×400 area, grid point (250, 750) becomes
                // lb + (125, 100).
                Vector3 drawPoint = new Vector2(p.x * xRatio, (1000 - p.y) * yRatio) + lb;
                drawList.Add(drawPoint);
            }

            drawPoints.Add(drawList);
        }

        lineRecorder.DrawErrorLine(drawPoints);
    }

    public void PromptManipulation(List<List<Vector2>> points, ICollection<Instrument> instruments)
    {
        EnableHelpLineRecorder(true);
        var xRatio = DrawArea.rect.width / 1000;
        var yRatio = DrawArea.rect.height / 1000;
        var drawPoints = new List<List<Vector2>>();
        foreach (var list in points)
        {
            var drawList = new List<Vector2>();
            foreach (var p in list)
            {
                var lb = (Vector2)Camera.main.WorldToScreenPoint(
                    DrawArea.TransformPoint(DrawArea.rect.position.x, DrawArea.rect.position.y, 0));

                Vector3 drawPoint = new Vector2(p.x * xRatio, (1000 - p.y) * yRatio) + lb;
                drawList.Add(drawPoint);
            }

            drawPoints.Add(drawList);
        }

        // Only the first instrument is hinted; the collection must not be empty.
        var instrument = instruments.ElementAt(0);
        var instrumentIndex = this.SelectedInstrumentList.IndexOf(instrument);
        // If the panel does not select it, the hint falls back to marking it in the inventory and
        // highlighting the inventory button.
        if (!InstrumentsViewController.Instance.SelectInstrument(instrumentIndex))
        {
            inventoryViewController.SelectInstrument(instrument);
            CommonManager.Instance.SelectInventoryButton(true);
        }

        lineRecorder.DrawLine(drawPoints);
    }

    public void ShowAnimation(CutChecker.Common.Animation animation)
    {
        var frames = new List<AnimationFrame>();
        Texture2D texture;
        foreach (var frame in animation.Frames)
        {
            texture = ImageConverter.GetSpriteFromBitmap(frame.Image).texture;
            // All frames are decoded before playback starts; exposure is stored in seconds.
            frames.Add(new AnimationFrame(texture, (float)frame.Exposure.TotalSeconds));
        }

        manipulationViewController.ShowAnimation(frames);
    }

    /// <summary>
    /// No help is given in Check mode.
    /// </summary>
    public void GetHelp()
    {
        if (currentMode == SurgeryControllerMode.Check)
        {
            return;
        }

        // Also does nothing while no surgery controller is registered.
        if (surgeryUiController != null && surgeryUiController.CurrentSurgeryController != null)
        {
            surgeryUiController.CurrentSurgeryController.GetHelp();
        }
    }

    public void EnableTextHelp()
    {
        textHelpController.Enable();
    }

    public void DisableTextHelp()
    {
        textHelpController.Disable();
    }

    public void ShowSurgeryEnded(ExecutionResults results)
    {
        CursorController.Instance.SetCursor(null);
        lineRecorder.ClearLine();
        lineRecorder.ClearHelpLine();
        resultPanelController.SetText(results);
        textHelpController.Disable();
        // Once the surgery is over, selected instruments are blocked and the help and inventory
        // lock methods are called with false.
        InstrumentsViewController.Instance.BlockSelectedInstruments();
        CommonManager.Instance.SetLockHelpButton(false);
        CommonManager.Instance.SetLockInventoryButton(false);
        if (questionViewController != null)
        {
            // The question view is hidden and emptied, if one is registered.
            questionViewController.gameObject.SetActive(false);
            questionViewController.ClearData();
        }
    }

    public bool IsResultPanelActive
    {
        // Reads the panel object's activeSelf, so it needs SetResultPanelController first.
        get { return resultPanelController.ResultPanel.activeSelf; }
    }

    public void HideResultsPanel()
    {
        resultPanelController.SetVisible(false);
    }

    public void LoadSurgeryScreen()
    {
        CommonManager.Instance.EnableToolbar(true);
        // Manipulation and inventory show the instrument list in the scroll view; any other screen
        // shows none of it.
        if (CurrentScreen == Screens.Manipulation || CurrentScreen == Screens.Inventory)
        {
            CommonManager.Instance.SetScrollViewMode(ScrollViewMode.Instrument);
        }
        else
        {
            CommonManager.Instance.SetScrollViewMode(ScrollViewMode.None);
        }

        ScreenLoader.Instance.LoadScreen(CurrentScreen);
    }

    public void TextPrompt(string textHelp)
    {
        textHelpController.SetText(textHelp);
    }

    public void Show(SurgeryControllerMode mode)
    {
        currentMode = mode;
        // While the inventory is open the mode is stored but the screen is not reloaded, so the
        // inventory stays in view.
        if(CurrentScreen != Screens.Inventory)
            LoadSurgeryScreen();
    }

    public void Show()
    {
        // Reuses the last mode given to Show(mode).
        Instance.Show(currentMode);
    }
}
