/// <summary>
/// Gére la sauvegarde du projet
/// </summary>
public class MenuFileSave : Menu
{
    public override void Initialize()
    {
        base.Initialize();
    }

    public override void OnSelected()
    {
        if (ManagerProject.DataProject.TempProject == true) // open Save as dialog
        {
            FileWindow w = ManagerUI.OpenWindow("FileWindow") as FileWindow;
            w.SelectMenuSaveAs();
        }
        else
        {
            // Save directly
            ManagerProject.SaveProject(() =>
            {
                ManagerUI.CloseWindow("FileWindow");
            }, false);
        }
    }

    /// <summary>
    /// Closes window and removes event subscriptions, stops all coroutines
    /// </summary>
    public override void Close()
    {
        base.Close();
    }

}
