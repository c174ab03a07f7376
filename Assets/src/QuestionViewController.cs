/*
 * Presents a test question with text or image answer options in shuffled order and reports clicks
 * to SurgeryManager. ShowImageQuestion and ShowTextQuestion shuffle the options and fill
 * rotate2Unrotate and unrotate2Rotate, which map displayed positions to original option numbers
 * and back. Clicks send the original number to SurgeryManager.AddCurrentAnswer, and SetHelp maps
 * original numbers back to screen positions. Image questions reuse fixed buttons under
 * ImageOptions, while text questions instantiate one button per option. answerList indices must
 * match displayed positions, so ClearData has to run before each new question.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuestionViewController : MonoBehaviour
{
    public Text QuestionText;
    public RectTransform AnswersPanel;
    public GameObject TextAnswerButtonPrefab;
    public GameObject ImageAnswerButtonPrefab;
    public GameObject ImageOptions;

    public Sprite Selected;
    public Sprite Unselected;

    private Vector2 position;
    private Vector2 dPosition;

    private GameObject questionTextGO;

    private int currentAnswerNumber;
    private VerticalLayoutGroup verticalLayoutGroup;

    private Sprite[] rotateImageOptions;
    private string[] rotateTextOptions;
    private List<GameObject> answerList = new List<GameObject>();
    private Image[] images;
    private Button[] buttons;
    private OptionFrameController optionFrameController;

    /// <summary>
    /// These map displayed position to original option index and back, and are rebuilt for each
    /// question.
    /// </summary>
    Dictionary<int, int> rotate2Unrotate;
    Dictionary<int, int> unrotate2Rotate;

    private Sprite[] imageOptions;
    private string[] textOptions;

    private bool isText;
    private bool isImage;
    /// <summary>
    /// Stays -1 until an image option is clicked.
    /// </summary>
    private int selectedImage = -1;
    private int selectedText;

    void Awake()
    {
        if (AnswersPanel != null)
        {
            verticalLayoutGroup = AnswersPanel.GetComponent<VerticalLayoutGroup>();
        }
    }

    void OnEnable()
    {
        SurgeryManager.Instance.SetQuestionViewController(this);
        SurgeryManager.Instance.EnableTextHelp ();
        CommonManager.Instance.EnableToolbar(true);
        CommonManager.Instance.SetTitle(Titles.None);
        CommonManager.Instance.SelectInventoryButton(false);
        var images = new List<Image>(ImageOptions.GetComponentsInChildren<Image>());
        var correctImages = new List<Image>();
        foreach (var image in images) {
            // Images on objects whose name contains "Frame" are excluded from images, which
            // ShowImageQuestion fills by position.
            if (!image.gameObject.name.Contains("Frame"))
            {
                correctImages.Add(image);
            }
        }
        images = correctImages;
        this.images = images.ToArray();
        buttons = ImageOptions.GetComponentsInChildren<Button>();
        optionFrameController = ImageOptions.GetComponent<OptionFrameController>();
        MainPanelController.Instance.Enable();

    }

    public void ClearData()
    {
        Destroy(questionTextGO);

        // Text answers are instantiated per question and destroyed here; image buttons persist and
        // only lose their listeners.
        if (isText) {
            foreach (var answer in answerList) {
                Destroy(answer);
            }
        }

        foreach (var button in buttons) {
            button.onClick.RemoveAllListeners();
        }

        // A fresh list makes the next question's positions start at zero.
        answerList = new List<GameObject>();

        currentAnswerNumber = -1;
    }
           
    public Vector2 GetSize()
    {
        return AnswersPanel.rect.size;
    }

    /// <summary>
    /// Shuffles by repeatedly removing a random remaining option, which consumes the passed list.
    /// Options must be distinct: IndexOf finds the first match, so a repeat would make
    /// unrotate2Rotate.Add throw.
    /// </summary>
    private Sprite[] RotateImageOptions(List<Sprite> options)
    {
        var sameOptions = new List<Sprite>(options);
        var newOptions = new Sprite[options.Count];

        int count = 0;

        while (options.Count != 0) {
            // Random.Range(1, n+0.4) minus 1 lies in [0, n-0.6], and rounding gives 0 to n-1; for
            // example, n=4 yields 0 to 3.
            var optionIndex = Mathf.RoundToInt(Random.Range(1f, options.Count + 0.4f) - 1);
            newOptions[count] = options[optionIndex];
            var unrotatedOptionIndex = sameOptions.IndexOf (options [optionIndex]);
            rotate2Unrotate.Add(count, unrotatedOptionIndex);
            unrotate2Rotate.Add(unrotatedOptionIndex, count);
            options.RemoveAt(optionIndex);
            count++;
        }

        return newOptions;
    }

    /// <summary>
    /// Uses the same shuffle as RotateImageOptions, for strings, with the same requirement that
    /// options be distinct.
    /// </summary>
    private string[] RotateTextOptions(List<string> options)
    {
        var sameOptions = new List<string>(options);
        var newOptions = new string[options.Count];

        int count = 0;

        while (options.Count != 0) {
            var optionIndex = Mathf.RoundToInt(Random.Range(1f, options.Count + 0.4f) - 1);
            newOptions[count] = options[optionIndex];
            var unrotatedOptionIndex = sameOptions.IndexOf (options [optionIndex]);
            rotate2Unrotate.Add(count, unrotatedOptionIndex);
            unrotate2Rotate.Add(unrotatedOptionIndex, count);
            options.RemoveAt(optionIndex);
            count++;
        }

        return newOptions;
    }

    public void ShowImageQuestion(string question, Sprite[] options)
    {
        optionFrameController.UnshowAll();
        isImage = true;
        isText = false;
        ImageOptions.SetActive(true);
        // Both maps are recreated before shuffling, because the shuffle adds to them.
        rotate2Unrotate = new Dictionary<int, int>();
        unrotate2Rotate = new Dictionary<int, int>();
        rotateImageOptions = RotateImageOptions(new List<Sprite>(options));
        // The layout group is off so the image options keep their scene positions.
        verticalLayoutGroup.enabled = false;
        ErrorBackgroundController.Instance.Disable();
        QuestionText.text = question;

        for (int i = 0; i < rotateImageOptions.Length; i++)
        {
            GameObject answerGO = images [i].gameObject;
            images [i].sprite = rotateImageOptions [i];
            Button button = buttons[i];

            // The clicked position is translated through rotate2Unrotate so SurgeryManager
            // receives the original option number. Its return value decides whether the frame
            // shows as selected or is hidden, and then the answer is verified.
            button.onClick.AddListener(() =>
                {
                    rotate2Unrotate.TryGetValue(answerList.IndexOf(answerGO), out currentAnswerNumber);
                    var answerImage = answerGO.GetComponent<Image>();
                    if (currentAnswerNumber >= 0) {
                        if(SurgeryManager.Instance.AddCurrentAnswer(currentAnswerNumber))
                        {
                            optionFrameController.ShowSelect(answerList.IndexOf(answerGO));
                        }
                        else
                        {
                            optionFrameController.Unshow(answerList.IndexOf(answerGO));
                        }
                        selectedImage = answerList.IndexOf(answerGO);
                        SurgeryManager.Instance.VerifyAnswer ();
                    }
                });
            // answerList records the button object at position i.
            answerList.Add (buttons [i].gameObject);
        }
    }

    public void ShowError()
    {
        if (isImage) {
            optionFrameController.ShowError (selectedImage);
        }
        else if (isText) {
            // Text errors recolor the last clicked button; image errors flash its frame.
            var answerImage = answerList[selectedText].GetComponent<Image>();
            answerImage.color = Colors.ErrorColor;
        }
    }

    public void ShowTextQuestion(string question, string[] options)
    {
        isImage = false;
        isText = true;
        ImageOptions.SetActive(false);
        rotate2Unrotate = new Dictionary<int, int>();
        unrotate2Rotate = new Dictionary<int, int>();
        rotateTextOptions = RotateTextOptions(new List<string>(options));

        // Four options use the vertical layout; otherwise buttons keep their own positions, and
        // with two options they are shifted apart horizontally below.
        verticalLayoutGroup.enabled = options.Length == 4;

        ErrorBackgroundController.Instance.Disable();
        QuestionText.text = question;

        var answerRectTransform = TextAnswerButtonPrefab.GetComponent<RectTransform>();
        var spaceBetweenItems = 15;
        dPosition = new Vector2(0, answerRectTransform.sizeDelta.y + spaceBetweenItems);
        position = Vector2.zero;

        for (int i = 0; i < rotateTextOptions.Length; i++)
        {
            var answerGO = Instantiate(TextAnswerButtonPrefab);
            var rectTransform = answerGO.GetComponent<RectTransform>();
            var text = answerGO.GetComponentInChildren<Text>();
            text.text = rotateTextOptions[i];
            answerGO.transform.SetParent(AnswersPanel, false);
            rectTransform.localScale = Vector3.one;
            if (options.Length == 2)
            {
                if (i == 0)
                {
                    // With two options, the first moves left and the second right by two thirds of
                    // the button width; a button 300 wide gives ±200.
                    rectTransform.localPosition = new Vector3(rectTransform.localPosition.x - 2*rectTransform.sizeDelta.x/3, 0);
                }
                if (i == 1)
                {
                    rectTransform.localPosition = new Vector3(rectTransform.localPosition.x + 2*rectTransform.sizeDelta.x/3, 0);
                }
            }
            answerGO.GetComponent<Button>().onClick.AddListener(() =>
            {
                // This is the same translation as for image answers: AddCurrentAnswer's result
                // picks the selected or the default color before verification.
                selectedText = answerList.IndexOf(answerGO);
                rotate2Unrotate.TryGetValue(selectedText, out currentAnswerNumber);
                var answerImage = answerGO.GetComponent<Image>();
                answerImage.sprite = Unselected;
                if (currentAnswerNumber >= 0) {
                    if(SurgeryManager.Instance.AddCurrentAnswer(currentAnswerNumber))
                    {
                        answerImage.color = Colors.SelectedColor;
                    }
                    else
                    {
                        answerImage.color = Colors.NoneColor;
                    }
                    SurgeryManager.Instance.VerifyAnswer ();
                }

            });
            answerList.Add(answerGO);
            position -= dPosition;
        }
    }

    /// <summary>
    /// Resets the Image color on every recorded answer object.
    /// </summary>
    public void ClearCheckedAnswers()
    {
        foreach (var answerGO in answerList)
        {
            var answerImage = answerGO.GetComponent<Image>();
            answerImage.color = Colors.NoneColor;
        }

    }

    /// <summary>
    /// indexArr holds original option numbers; -1 entries are skipped, and the rest are mapped to
    /// displayed positions through unrotate2Rotate.
    /// </summary>
    public void SetHelp(int[] indexArr)
    {
        for (int i = 0; i < indexArr.Length; i++)
        {
            if (indexArr[i] == -1)
            {
                continue;
            }
            int rotatedIndex;
            unrotate2Rotate.TryGetValue(indexArr[i], out rotatedIndex);
            if (isImage) {
                optionFrameController.ShowHelp(rotatedIndex);
            }
            else {
                // Text options are marked in plain green instead of with a frame.
                var imageRect = answerList[rotatedIndex].GetComponent<Image>();
                imageRect.color = Color.green;
            }
        }
    }
}
