// The host's part of a Unity scene: the objects that the scripts of Assets look up, with their
// fields set as a scene would hold them, and the templates (prefabs) their Instantiate calls copy.
using System.Reflection;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the scene in a fixed order. Sibling order here is the order Program's Visible walks, so
/// it decides what Click finds first and what Show prints first. Templates made with Prefab are
/// handed to the scripts' fields and never parented.
/// </summary>
internal static class Scene
{
    /// <summary>
    /// The screen corner and size of the drawing area while an operation step shows (the layout is
    /// raised by an eighth of its height off the menu screen).
    /// </summary>
    public const float FieldLeft = 390, FieldBottom = 100, FieldSize = 500;
    /// <summary>
    /// The Layout panel's height. An eighth of it is the raise that DrawArea's placement makes up
    /// for.
    /// </summary>
    private const float LayoutHeight = 640;

    /// <summary>The sprite the scripts put on a chosen list item or mode.</summary>
    public static readonly Sprite selected = Sprite.Create(new Texture2D(1, 1), new Rect(), Vector2.zero);
    /// <summary>
    /// A separate sprite object from selected, since Program.Show tells the two apart by reference.
    /// Both sit on 1×1 textures, which Show never prints as images.
    /// </summary>
    private static readonly Sprite unselected = Sprite.Create(new Texture2D(1, 1), new Rect(), Vector2.zero);

    public static void Build()
    {
        // Its Awake sets EventSystem.current, which Program reads in nearly every command.
        Make<EventSystem>("EventSystem", null);

        // The sign-in canvas is built first and the Surgery canvas after it, both under Canvases.
        // CanvasSwitcher.Surgery is what Program checks to hide the sign-in canvas.
        var canvases = Make<CanvasSwitcher>("Canvases", null);
        BuildAutorization(canvases.transform);
        var surgery = Object("SurgeryCanvas", canvases.transform);
        // The canvas spans the whole screen from its lower-left corner, so Screen.width and
        // Screen.height must be set before Build.
        surgery.transform.sizeDelta = new Vector2(Screen.width, Screen.height);
        surgery.transform.pivot = Vector2.zero;
        canvases.Surgery = surgery;
        var tr = surgery.transform;

        var title = Make<TitleViewController>("TitleBar", tr);
        // Title takes the label's GameObject, while Username takes the Text itself.
        title.Title = Label("Title", title.transform, "").gameObject;
        title.Username = Label("Username", title.transform, "");
        var logout = MakeButton("LogoutButton", title.transform, "Выйти из аккаунта");
        // Set finds the field by reflection. A name that does not match gives a null FieldInfo,
        // and the SetValue call then throws.
        Set(title, "logoutButton", logout);
        // The two close controllers differ only in forClose: false on the logout button, true on
        // the close button.
        Set(logout.gameObject.AddComponent<ApplicationCloseController>(), "forClose", false);
        Set(MakeButton("CloseButton", title.transform, "Закрыть").gameObject.AddComponent<ApplicationCloseController>(), "forClose", true);
        var aboutButton = MakeButton("AboutButton", title.transform, "О программе");
        var dropDownButton = MakeButton("DropDownButton", title.transform, "Меню");
        // The drop-down panel is a sibling of its button under TitleBar.
        var dropDown = dropDownButton.gameObject.AddComponent<CustomDropDown>();
        dropDownButton.gameObject.AddComponent<DropDownInfoScript>();
        dropDown.PanelWithSupport = Make<Image>("DropDownPanel", title.transform).gameObject;
        string[] items = { "Поддержка", "Другие продукты", "Университет", "Купить полную версию" };
        // Its buttons are named by index, "0" to "3", so Click reaches them by that name or by
        // their label.
        for (var i = 0; i < items.Length; i++) MakeButton(i.ToString(), dropDown.PanelWithSupport.transform, items[i]);

        // The main panel's image is a sibling under the Surgery canvas, not a child of MainPanel.
        Make<MainPanelController>("MainPanel", tr).Panel = Make<RawImage>("MainPanelImage", tr).gameObject;

        var toolbar = Make<ToolbarViewController>("Toolbar", tr);
        toolbar.Toolbar = Object("ToolbarButtons", toolbar.transform);
        toolbar.MainMenuButton = MakeButton("MainMenuButton", toolbar.Toolbar.transform, "Главное меню");
        toolbar.HelpButton = MakeButton("HelpButton", toolbar.Toolbar.transform, "Помощь");
        toolbar.InventoryButton = MakeButton("InventoryButton", toolbar.Toolbar.transform, "Инвентарь");
        toolbar.InventoryBack = Make<Image>("InventoryBack", toolbar.Toolbar.transform);

        var progress = Make<ProgressBarController>("ProgressBarHolder", tr);
        progress.ProgressBar = Object("ProgressBar", progress.transform);
        // The bar is 400 wide and 10 high; the controller gets its Progress child's transform.
        progress.ProgressBar.transform.sizeDelta = new Vector2(400, 10);
        progress.Progress = Object("Progress", progress.ProgressBar.transform).transform;

        var help = Make<TextHelpController>("TextHelp", tr);
        // The Image and the HelpText label are added but stored in no field.
        help.gameObject.AddComponent<Image>();
        Label("HelpText", help.transform, "");

        // ErrorBackground starts inactive; Show prints a flash line whenever it is active.
        Make<ErrorBackgroundController>("ErrorBackgroundHolder", tr).ErrorBackground = Object("ErrorBackground", tr, false);

        // Scroll view, layout and results are built in this order, which is also their order in
        // Show's output.
        BuildScrollView(tr);
        BuildLayout(tr);
        BuildResults(tr);

        // Made after the layout and results, the Blocker follows them among the canvas's children.
        // With empty text it gets no label, so Click finds it by name only.
        dropDown.Blocker = MakeButton("Blocker", tr, "");
        var about = Make<AboutPanelManager>("AboutPanel", tr);
        Label("AboutText", about.transform, "2D Виртуальный хирург");
        Set(about, "switchButton", aboutButton);
        Set(about, "link", MakeButton("AboutLink", about.transform, "vendor.example"));

        var message = Make<TextMessageWindowController>("MessageWindow", tr);
        message.Text = Label("MessageText", message.transform, "");
        message.OkButton = MakeButton("MessageOk", message.transform, "OK");
        message.BuyFullButton = MakeButton("BuyFullButton", message.transform, "Купить полную версию");

        var newSurgery = Make<NewSurgeryWindowController>("NewSurgeryWindow", tr);
        Label("NewSurgeryText", newSurgery.transform, "Начать операцию заново? Текущий прогресс будет потерян.");
        newSurgery.Yes = MakeButton("NewSurgeryYes", newSurgery.transform, "Да");
        newSurgery.No = MakeButton("NewSurgeryNo", newSurgery.transform, "Нет");

        var otherSession = Make<OtherSessionActiveWindowController>("OtherSessionWindow", tr);
        otherSession.RetryButton = MakeButton("RetryButton", otherSession.transform, "Повторить");
        otherSession.CancelButton = MakeButton("CancelButton", otherSession.transform, "Отмена");

        // QuitCanvas is a root of its own, outside Canvases, so the Surgery cover check never
        // hides it.
        var quitCanvas = Object("QuitCanvas", null);
        var quit = Make<QuitWindowController>("QuitWindow", quitCanvas.transform);
        quit.Message = Label("QuitMessage", quit.transform, "Вы действительно хотите выйти?");
        quit.Yes = MakeButton("QuitYes", quit.transform, "Да");
        quit.No = MakeButton("QuitNo", quit.transform, "Нет");
        var block = Make<BlockPanel>("BlockPanelHolder", quitCanvas.transform);
        block.Panel = Object("BlockPanel", block.transform, false);

        // The debug console and MainLoader are further roots, with MainLoader created last.
        var debug = Make<DebugWindowController>("DebugConsole", null);
        debug.gameObject.AddComponent<DebugWriter>();

        Make<MainLoader>("MainLoader", null);
    }

    private static void BuildAutorization(Transform parent)
    {
        // This LoadBarCanvasManager object is named AutorizationCanvas, which Program's Walk hides
        // while the Surgery canvas is active.
        var canvas = Make<LoadBarCanvasManager>("AutorizationCanvas", parent);
        canvas.LoadBar = Object("LoadBar", canvas.transform);
        canvas.LoadBar.transform.sizeDelta = new Vector2(400, 10);
        // The load bar's Progress child is created but stored nowhere.
        Object("Progress", canvas.LoadBar.transform);
        canvas.ErrorImage = Object("ErrorImage", canvas.transform);
        canvas.ErrorText = Label("ErrorText", canvas.transform, "");
        canvas.WaitText = Label("WaitText", canvas.transform, "Подождите...").gameObject;
        canvas.WaitText.SetActive(false);
        Set(canvas, "closeButton", MakeButton("LoadBarClose", canvas.transform, "Закрыть"));

        var autorization = Make<AutorizationManager>("Autorization", canvas.transform);
        Label("AutorizationTitle", autorization.transform, "ВХОД");
        // Login and Password are the names the type command looks up.
        autorization.LoginField = Make<InputField>("Login", autorization.transform);
        autorization.PasswordField = Make<InputField>("Password", autorization.transform);
        autorization.SignInButton = MakeButton("SignIn", autorization.transform, "Войти");
        autorization.SighUpButton = MakeButton("SignUp", autorization.transform, "Регистрация");
        autorization.ForgetPassButton = MakeButton("ForgetPass", autorization.transform, "Забыли пароль?");
        autorization.RememberMe = MakeToggle("RememberMe", autorization.transform, "Запомнить меня");
    }

    private static void BuildScrollView(Transform parent)
    {
        var scroll = Make<ScrollViewController>("ScrollView", parent);
        // The ScrollRect lives on the controller's own object, with its scrollbar as a child.
        scroll.ScrollRect = scroll.gameObject.AddComponent<ScrollRect>();
        scroll.ScrollRect.verticalScrollbar = Make<Scrollbar>("Scrollbar", scroll.transform);

        var list = Make<SurgeryItemListController>("SurgeryList", scroll.transform);
        list.ItemSelect = selected;
        list.ItemUnselect = unselected;
        // The list's item template: an Image, a Button and a Name label.
        var item = Prefab("SurgeryItem");
        item.AddComponent<Image>();
        item.AddComponent<Button>();
        Label("Name", item.transform, "");
        list.SurgeryItemPrefab = item;
        scroll.SurgeryListContent = list.gameObject;

        var tray = Make<InstrumentsViewController>("Tray", scroll.transform);
        tray.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 3;
        // AddedSprite and UnusedSprite are two separate sprite objects. ShowTile compares a stat
        // icon's sprite with AddedSprite by reference.
        tray.AddedSprite = Sprite.Create(new Texture2D(1, 1), new Rect(), Vector2.zero);
        tray.UnusedSprite = Sprite.Create(new Texture2D(1, 1), new Rect(), Vector2.zero);
        var description = tray.gameObject.AddComponent<InstrumentDescriptionController>();
        // The description panel hangs under the Surgery canvas, not under the tray, even though
        // its controller sits on the tray.
        description.DescriptionGO = Object("InstrumentDescription", parent);
        description.Image = Make<Image>("InstrumentImage", description.DescriptionGO.transform);
        description.Header = Label("InstrumentHeader", description.DescriptionGO.transform, "");
        description.Text = Label("InstrumentText", description.DescriptionGO.transform, "");
        scroll.InstrumentsContent = tray.gameObject;

        // A tray tile: its button is the InstrumentItem child.
        var tile = Prefab("TrayTile");
        // The tile's button lives on this child. Show treats any object with an InstrumentItem
        // child as a tile, and Click lets the tile's name reach this button.
        var tileItem = Make<Image>("InstrumentItem", tile.transform);
        tileItem.gameObject.AddComponent<Button>();
        Label("Name", tileItem.transform, "");
        Make<Image>("Icon", tileItem.transform);
        Make<Image>("HeaderImage", tileItem.transform);
        // StatIcon and InstrumentBack start inactive; ShowTile reports them only while they are
        // active.
        Make<Image>("StatIcon", tileItem.transform).gameObject.SetActive(false);
        Make<Image>("InstrumentBack", tile.transform).gameObject.SetActive(false);
        tray.InstrumentItemPrefad = tile;
    }

    private static void BuildLayout(Transform parent)
    {
        var layout = Make<ScreenLoader>("Layout", parent);
        // Pivot at the lower-left corner, 900 by 640.
        layout.transform.pivot = Vector2.zero;
        layout.transform.sizeDelta = new Vector2(900, LayoutHeight);

        // Description (the menu).
        var description = Make<DescriptionViewController>("Description", layout.transform);
        description.Header = Label("Header", description.transform, "");
        description.Text = Label("DescriptionText", description.transform, "");
        description.Image = Make<RawImage>("Preview", description.transform);
        description.StartButton = MakeButton("StartButton", description.transform, "Начать");
        description.UnavailableOperationText = Label("UnavailableOperationText", description.transform, "Операция недоступна").gameObject;
        description.UnavailableOperationText.SetActive(false);
        var modes = Make<ModeSelecterViewController>("Modes", description.transform);
        modes.ExerciseGO = MakeToggle("Exercise", modes.transform, "Обучающий").gameObject;
        modes.CheckGO = MakeToggle("Check", modes.transform, "Контрольный").gameObject;
        modes.IntroductoryGO = MakeToggle("Introductory", modes.transform, "Ознакомительный").gameObject;
        // The mode toggles use the same selected and unselected sprites as the surgery list.
        modes.SelectSprite = selected;
        modes.UnselectSprite = unselected;
        modes.ModeDescription = Label("ModeDescription", modes.transform, "");
        description.ModeSelecterViewController = modes;
        var menuContinue = Make<ContinueButtonViewController>("MenuContinue", description.transform);
        menuContinue.ContinueButton = MakeButton("MenuContinueButton", menuContinue.transform, "Продолжить операцию").gameObject;

        // Test (a question).
        var test = Make<QuestionViewController>("Test", layout.transform, false);
        test.QuestionText = Label("Question", test.transform, "");
        test.AnswersPanel = Make<VerticalLayoutGroup>("Answers", test.transform).transform;
        var answer = Prefab("TextAnswer");
        answer.AddComponent<Image>();
        answer.AddComponent<Button>();
        answer.transform.sizeDelta = new Vector2(300, 40);
        Label("Text", answer.transform, "");
        test.TextAnswerButtonPrefab = answer;
        // Text answers and image answers share the one template.
        test.ImageAnswerButtonPrefab = answer;
        var pictures = Make<OptionFrameController>("ImageOptions", test.transform);
        // Four pictures with buttons come first, then four Frame images that fill
        // OptionFrameController.Frames in order. Show prints a frame line for each object whose
        // name starts with Frame.
        for (var i = 1; i <= 4; i++)
        {
            Make<Image>("Picture" + i, pictures.transform).gameObject.AddComponent<Button>();
        }
        for (var i = 1; i <= 4; i++) pictures.Frames[i - 1] = Make<Image>("Frame" + i, pictures.transform);
        test.ImageOptions = pictures.gameObject;
        test.Selected = selected;
        test.Unselected = unselected;

        // Manipulation (the operating field).
        var manipulation = Make<ManipulationViewController>("Manipulation", layout.transform, false);
        manipulation.Panel = Make<RawImage>("Field", manipulation.transform).gameObject;
        manipulation.AnimationPanel = Make<RawImage>("Animation", manipulation.transform).gameObject;
        var helpLine = Prefab("HelpLine");
        helpLine.AddComponent<LineRenderer>();
        manipulation.HelpLineBackgroundPrefab = helpLine;
        var drawArea = Make<LineRecorder>("DrawArea", manipulation.transform);
        // This LineRenderer beside the LineRecorder is the one Show counts points on.
        drawArea.gameObject.AddComponent<LineRenderer>();
        drawArea.transform.pivot = Vector2.zero;
        drawArea.transform.sizeDelta = new Vector2(FieldSize, FieldSize);
        // FieldBottom - LayoutHeight / 8 = 100 - 80 = 20. Once the layout is raised by its eighth
        // (80), the area's bottom reaches 100 on screen, matching FieldBottom.
        drawArea.transform.localPosition = new Vector3(FieldLeft, FieldBottom - LayoutHeight / 8, 0);
        Make<LineRenderer>("HelpLineBackground", drawArea.transform);

        // Inventory.
        var inventory = Make<InventoryViewController>("Inventory", layout.transform);
        inventory.PreviewText = Label("InventoryText", inventory.transform, "");
        // TextA and TextB start hidden and are stored in no field.
        Label("TextA", inventory.transform, "Выберите инструменты, нужные для операции.").gameObject.SetActive(false);
        Label("TextB", inventory.transform, "Лишние инструменты и забытые будут учтены в результатах.").gameObject.SetActive(false);
        var view = Object("Scroll View", inventory.transform);
        inventory.Content = Object("Content", view.transform).transform;
        inventory.ContinueButton = MakeButton("InventoryContinue", inventory.transform, "Продолжить");
        inventory.Scrollbar = Make<Scrollbar>("InventoryScrollbar", inventory.transform);

        var group = Prefab("InstrumentGroup");
        var groupController = group.AddComponent<InstrumentGroupController>();
        // Group template: a 600×30 header whose Text is the group label, and a 600×100 grid panel
        // that serves as both Content and Template.
        var header = Object("Header", group.transform);
        header.transform.sizeDelta = new Vector2(600, 30);
        groupController.Label = header.AddComponent<Text>();
        var panel = Object("Panel", group.transform);
        panel.transform.sizeDelta = new Vector2(600, 100);
        panel.AddComponent<GridLayoutGroup>();
        groupController.Content = panel.transform;
        groupController.Template = panel;
        inventory.InstrumentGroupPrefab = group;

        // An inventory instrument: the button is the instrument object itself.
        var instrument = Prefab("InventoryInstrument");
        instrument.AddComponent<Button>();
        var instrumentItem = Make<Image>("InstrumentItem", instrument.transform);
        Label("Name", instrumentItem.transform, "");
        Make<Image>("Icon", instrumentItem.transform);
        Make<Image>("HeaderImage", instrumentItem.transform);
        Make<Image>("InstrumentBack", instrument.transform).gameObject.SetActive(false);
        inventory.InstrumentPrefab = instrument;

        // The screens, in the order Description, Test, Manipulation, Inventory.
        layout.Screens = new[] { description.gameObject, test.gameObject, manipulation.gameObject, inventory.gameObject };
    }

    private static void BuildResults(Transform parent)
    {
        var results = Make<ResultPanelController>("Results", parent);
        // The result panel starts inactive, and everything below is made as its child.
        var panel = Object("ResultPanel", results.transform, false);
        results.ResultPanel = panel;
        results.Title = Label("ResultTitle", panel.transform, "");
        results.ProgressText = Label("ProgressText", panel.transform, "");
        results.PercentText = Label("PercentText", panel.transform, "");
        results.TimeText = Label("TimeText", panel.transform, "");
        results.ProgressBack = Object("ProgressBack", panel.transform).transform;
        results.ProgressBack.sizeDelta = new Vector2(300, 10);
        results.ProgressBar = Object("ProgressFill", panel.transform).transform;
        // Each ResultItem returns its count label: CorrectItem gets CorrectCount, plus a hidden
        // CorrectDescription.
        results.CorrectText = ResultItem("CorrectItem", panel.transform, "Шаги, выполненные без ошибок и подсказок");
        results.IncorrectText = ResultItem("IncorrectItem", panel.transform, "Шаги, выполненные с ошибками");
        results.HelpText = ResultItem("HelpItem", panel.transform, "Шаги, выполненные с подсказкой");
        results.ExcessText = ResultItem("ExcessItem", panel.transform, "Лишние инструменты");
        results.AddedText = ResultItem("AddedItem", panel.transform, "Забытые инструменты");
    }

    private static Text ResultItem(string name, Transform parent, string description)
    {
        var trigger = Make<ResultItemTrigger>(name, parent);
        // Replace swaps every occurrence of Item; the names passed here hold it once, at the end.
        var value = Label(name.Replace("Item", "Count"), trigger.transform, "");
        trigger.Description = Label(name.Replace("Item", "Description"), trigger.transform, description);
        trigger.Description.gameObject.SetActive(false);
        return value;
    }

    private static GameObject Object(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps local values, so sizes and positions set afterwards are
        // relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // Activation is set after parenting; an inactive object hides its whole subtree from
        // Program's Visible.
        go.SetActive(active);
        return go;
    }

    private static GameObject Prefab(string name)
    {
        // Templates are flagged IsPrefab and given no parent.
        var go = new GameObject(name) { IsPrefab = true };
        return go;
    }

    private static T Make<T>(string name, Transform parent, bool active = true) where T : Component =>
        Object(name, parent, active).AddComponent<T>();

    private static Text Label(string name, Transform parent, string text)
    {
        var label = Make<Text>(name, parent);
        label.text = text;
        return label;
    }

    private static Button MakeButton(string name, Transform parent, string text)
    {
        // Every button also carries an Image, whose colour and sprite Show reads for the button's
        // state.
        var button = Make<Image>(name, parent).gameObject.AddComponent<Button>();
        if (text.Length > 0) Label("Text", button.transform, text);
        return button;
    }

    private static Toggle MakeToggle(string name, Transform parent, string text)
    {
        var toggle = Make<Image>(name, parent).gameObject.AddComponent<Toggle>();
        // A toggle always gets a Label child, even for empty text.
        Label("Label", toggle.transform, text);
        return toggle;
    }

    /// <summary>Sets a [SerializeField] private field, as a scene does.</summary>
    private static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
}
