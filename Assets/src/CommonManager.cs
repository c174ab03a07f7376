/*
 * Singleton facade over the shared UI that owns the one CommonUI instance. It forwards toolbar,
 * scroll-view and title calls to the registered view controllers. The controller setters must run
 * before the calls that use them, and SetScrollViewController and SetToolbarController also put
 * their view into a starting state at once. ClearData and Shutdown reset both SurgeryManager and
 * MenuManager, and help access depends on MenuManager's current mode.
 */
using CutChecker.Common;
using CutChecker.Core;
using UI;

public class CommonManager
{
    private CommonManager()
    {
    }

    public string CurrentSurgeryName = string.Empty;
    private static CommonManager instance = new CommonManager();
    private CommonUI commonUi;
    private ScrollViewController scrollViewController;
    private ToolbarViewController toolbarController;

    private TitleViewController titleViewController;
    public static CommonManager Instance => instance;

    public CommonUI CommonUi => this.commonUi;

    /// <summary>
    /// Reads CommonUI, so it is only usable after Init has created it.
    /// </summary>
    public bool IsSurgeryInProgress => this.commonUi.IsSurgeryInProgress;

    public TitleViewController TitleViewController => this.titleViewController;

    public void SetScrollViewController(ScrollViewController controller)
    {
        this.scrollViewController = controller;
        // Registering the scroll view switches it straight to the surgery list.
        instance.SetScrollViewMode(ScrollViewMode.Surgery);
    }

    public void SetToolbarController(ToolbarViewController viewController)
    {
        this.toolbarController = viewController;
        // The toolbar starts disabled until EnableToolbar(true) is called.
        this.toolbarController.Disable();
    }

    public void SetTitleViewController(TitleViewController controller)
    {
        this.titleViewController = controller;
    }

    public void CloseSession()
    {
        this.commonUi.Close();
    }

    public void EnableToolbar(bool mode)
    {
        if (mode)
        {
            this.toolbarController.Enable();
        }
        else
        {
            this.toolbarController.Disable();
        }
    }

    public void EnableInventoryButton()
    {
        this.toolbarController.CloseInventory();
    }

    public void SetToolbarLock(bool mode)
    {
        this.toolbarController.SetLockButtonsOnToolbar(mode);
    }

    public void SetLockHelpButton(bool mode)
    {
        this.toolbarController.SetLockHelpButton(mode);
    }

    public void SetLockInventoryButton(bool mode)
    {
        this.toolbarController.SetLockInventoryButton(mode);
    }

    public void SetLockMainMenuButton(bool mode)
    {
        this.toolbarController.SetLockMainMenuButton(mode);
    }

    public void SetScrollViewMode(ScrollViewMode mode)
    {
        // None only hides the instruments content; a value without a case leaves the view as it
        // is.
        switch (mode)
        {
            case ScrollViewMode.Surgery:
                this.scrollViewController.EnableSurgeryListContent();
                break;
            case ScrollViewMode.Instrument:
                this.scrollViewController.EnableInstrumentsContent();
                break;
            case ScrollViewMode.None:
                this.scrollViewController.DisableInstrumentsContent();
                break;
        }
    }

    /// <summary>
    /// CommonUI is built and initialised once; later calls only switch the scroll view back to the
    /// surgery list, which needs SetScrollViewController to have run.
    /// </summary>
    public void Init()
    {
        if (this.commonUi == null)
        {
            this.commonUi = new CommonUI();
            this.commonUi.InitUI();
        }

        this.scrollViewController.EnableSurgeryListContent();
    }

    public void SetTitle(string s)
    {
        this.titleViewController.SetText(s);
    }

    /// <summary>
    /// Clears the surgery state first, then the menu state.
    /// </summary>
    public void ClearData()
    {
        SurgeryManager.Instance.ClearData();
        Assets.Scripts.Data.MenuManager.Instance.ClearData();
    }

    /// <summary>
    /// Shutdown does the same as ClearData.
    /// </summary>
    public void Shutdown()
    {
        ClearData();
    }

    public void SelectInventoryButton(bool mode)
    {
        this.toolbarController.SelectInventoryButton(mode);
    }

    /// <summary>
    /// Check mode always overrides the request, so the help button is never active there.
    /// </summary>
    public void SetHelpAccess(bool accessMode)
    {
        // The mode is read from MenuManager, not from SurgeryManager's own copy.
        if (Assets.Scripts.Data.MenuManager.Instance.CurrentMode == SurgeryControllerMode.Check)
        {
            accessMode = false;
        }

        this.toolbarController.SetHelpButtonActive(accessMode);
    }

    public void SetUsernameUI(string username)
    {
        this.titleViewController.SetUsername(username);
    }

    public void ShowMenu()
    {
        commonUi.ShowMenu();
    }
}
