/// <summary>
/// This class manages the Help window.
/// </summary>
public class HelpWindow : Window
{
    /// <summary>
    /// Each of the three methods hands a fixed page address to Application.OpenURL, which opens it
    /// outside the application, usually in the system's default browser.
    /// </summary>
    public void openUrl_FAQ()
    {
        UnityEngine.Application.OpenURL("https://www.product-site.example/faq/");
    }

    public void openUrl_Tutorial()
    {
        UnityEngine.Application.OpenURL("https://www.product-site.example/tutorial/");
    }

    public void openUrl_Contact()
    {
        UnityEngine.Application.OpenURL("https://www.product-site.example/contact/");
    }
}
