/// <summary>
/// File window whose menus are switched by a MenuSelector. Initialize opens the file-open menu, the
/// two public methods jump to save-as or exit, and Close closes the selector before the window.
/// </summary>
public class FileWindow : Window
{
    [UnityEngine.SerializeField] private MenuSelector menuSelector;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);
        menuSelector.Initialize();
        menuSelector.SelectMenu(typeof(MenuFileOpen));
    }

    public void SelectMenuSaveAs()
    {
        menuSelector.SelectMenu(typeof(MenuFileSaveAs));
    }

    public void SelectMenuExit()
    {
        menuSelector.SelectMenu(typeof(MenuFileExit));
    }

    public override void Close()
    {
        menuSelector.Close();
        base.Close();
    }
}
