/*
 * Shows the open project in the info bar. A temporary project reads "New project", or "Nouveau
 * projet" when the application language is "FR", with an empty path. Any other project shows its
 * directory's last folder as the name, with " (template)" or " (modèle)" added for a template, and
 * the full directory as the path.
 */
using System.IO;
using TMPro;
using UnityEngine;
using TalteTix;

public class InfoBar : MonoBehaviour
{
    [SerializeField] private TMP_Text textProjectName;
    [SerializeField] private TMP_Text textProjectPath;

    public void UpdateInfo()
    {
        ManagerProject managerProject = FindObjectOfType<ManagerProject>();
        bool french = FindObjectOfType<ManagerApplication>().DataApplication.GetLanguage() == "FR";

        if (managerProject.DataProject.TempProject)
        {
            textProjectName.SetText(french ? "Nouveau projet" : "New project");
            textProjectPath.SetText("");
        }
        else
        {
            // TrimEnd drops a trailing separator, so GetFileName returns the folder's name: for a
            // directory ending in "Gala" plus a separator it gives "Gala", not an empty string.
            string projectName = Path.GetFileName(managerProject.ProjectDirectory.TrimEnd(Path.DirectorySeparatorChar));

            if (managerProject.DataProject.IsTemplate)
            {
                projectName += french ? " (modèle)" : " (template)";
            }

            textProjectName.SetText(projectName);
            textProjectPath.SetText(managerProject.ProjectDirectory);
        }
    }
}
