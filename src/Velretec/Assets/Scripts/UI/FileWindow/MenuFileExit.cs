/*
 * Exit menu with two buttons: one quits at once, the other saves first. A project that is not
 * temporary is saved and the application quits in the save callback. A temporary project instead
 * opens the file window on save-as, and nothing quits.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuFileExit : Menu
{
    [SerializeField] private Button buttonExitNoSave;
    [SerializeField] private Button buttonSaveExit;

    public override void Initialize()
    {
        base.Initialize();

        buttonExitNoSave.onClick.AddListener(() =>
        {
            Application.Quit();
        });
        buttonSaveExit.onClick.AddListener(() =>
        {
            if (!ManagerProject.DataProject.TempProject)
            {
                // Application.Quit runs in the completion callback, after saving has finished.
                ManagerProject.SaveProject(() =>
                {
                    Application.Quit();
                }, false);
            }
            else
            {
                (ManagerUI.OpenWindow("FileWindow") as FileWindow).SelectMenuSaveAs();
            }
        });
    }

    public override void Close()
    {
        base.Close();
    }
}
