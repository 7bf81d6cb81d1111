/*
 * Shows a chroma keyer's monitor render texture in a Unity UI window and lets the user switch view
 * options, zoom with the scroll wheel and pan by dragging. The override Initialize caches the
 * monitor's RectTransform and subscribes to global player input. The second Initialize binds the
 * toggles to the keyer's settings and subscribes to those settings so the toggles follow changes
 * made elsewhere. It then waits for the render texture to exist. Mask view, histogram and extra
 * matte are kept from being shown together. Close removes every subscription made here and turns
 * the keyer's show-monitor setting off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChromaKeyerMonitorWindow : Window
{
    [SerializeField]
    private Toggle                       toggleUseexMatOn;
    [SerializeField]
    private Toggle                       toggleUseexMatOff;
    [SerializeField]
    private Toggle                       toggleShowHistogramOff;
    [SerializeField]
    private Toggle                       toggleShowHistogramOn;
    [SerializeField]
    private Toggle                       toggleSourceOutput;
    [SerializeField]
    private Toggle                       toggleShowMaskOff;
    [SerializeField]
    private Toggle                       toggleShowMaskOn;
    [SerializeField]
    private Toggle                       toggleBackgroundColorBlack;
    [SerializeField]
    private Toggle                       toggleBackgroundColorGrey;
    [SerializeField]
    private Toggle                       toggleBackgroundColorWhite;
    [SerializeField]
    private Button                       buttonResetView;

    [SerializeField]
    private RawImage                     monitor;

    [SerializeField]
    private Image                        monitorBackground;

    private TalteTix.DataMaterialChromaKeyer dataMaterialChromaKeyer;
    /// <summary>
    /// Local view state only, not stored in the keyer; when true, UpdateMonitor draws the image
    /// black on a white background.
    /// </summary>
    private bool                         showMask;
    /// <summary>
    /// Colour the user picked for behind the image; it is ignored while mask view is on.
    /// </summary>
    private Color                        backgroundColor;
    private RectTransform                monitorRectTransform;
    /// <summary>
    /// Set only when the drag button starts while the pointer is over this window, but cleared on
    /// release wherever the pointer is.
    /// </summary>
    private bool                         dragging;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);
        monitorRectTransform = monitor.gameObject.GetComponent<RectTransform>();
        ManagerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;
    }

    public void Initialize(TalteTix.DataMaterialChromaKeyer dataMaterialChromaKeyer)
    {
        this.dataMaterialChromaKeyer = dataMaterialChromaKeyer;

        // Turning the extra matte on forces mask view off. SetIsOnWithoutNotify changes the mask
        // toggles without running their listeners.
        toggleUseexMatOn.onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                toggleShowMaskOff.SetIsOnWithoutNotify(true);
                toggleShowMaskOn.SetIsOnWithoutNotify(false);
                showMask = false;
            }

            dataMaterialChromaKeyer.GetPropertyExmatte().Value = value;
        });

        toggleShowHistogramOn.onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                toggleShowMaskOff.SetIsOnWithoutNotify(true);
                toggleShowMaskOn.SetIsOnWithoutNotify(false);
                showMask = false;
            }

            dataMaterialChromaKeyer.GetSettingShowHistogram().Value = value;
        });

        toggleSourceOutput.onValueChanged.AddListener((value) =>
        {
            dataMaterialChromaKeyer.GetSettingMonitorSource().Value = value ? 1 : 0;
        });

        // Mask view and histogram exclude each other. The histogram toggles change silently, so
        // the setting has to be written here directly.
        toggleShowMaskOn.onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                toggleShowHistogramOff.SetIsOnWithoutNotify(true);
                toggleShowHistogramOn.SetIsOnWithoutNotify(false);
                dataMaterialChromaKeyer.GetSettingShowHistogram().Value = false;
            }

            showMask = value;
            UpdateMonitor();
        });

        // The background listeners ignore the value passed in and set the colour on any change.
        toggleBackgroundColorBlack.onValueChanged.AddListener((value) =>
        {
            backgroundColor = Color.black;
            UpdateMonitor();
        });

        toggleBackgroundColorGrey.onValueChanged.AddListener((value) =>
        {
            backgroundColor = Color.grey;
            UpdateMonitor();
        });

        toggleBackgroundColorWhite.onValueChanged.AddListener((value) =>
        {
            backgroundColor = Color.white;
            UpdateMonitor();
        });

        buttonResetView.onClick.AddListener(ResetView);

        // These handlers keep the toggles in step when another part of the program changes the
        // settings.
        dataMaterialChromaKeyer.GetSettingMonitorSource().ValueChanged += OnMonitorSourceValueChanged;
        dataMaterialChromaKeyer.GetSettingShowHistogram().ValueChanged += OnShowHistogramValueChanged;

        UpdateToggleSourceOutput();
        UpdateToggleShowHistogram();

        // Starts with a black background and its toggle on, again without firing the listener.
        backgroundColor = Color.black;
        monitorBackground.color = backgroundColor;
        toggleBackgroundColorBlack.SetIsOnWithoutNotify(true);

        // The keyer's render texture may not exist yet when the window opens.
        StartCoroutine(WaitTextureInitialization());
    }

    private void OnApplicationPlayerInputActionTriggered(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        switch (context.action.name)
        {
            case "ChromaKeyMonitorDragButton":
                // A drag starts only over this window, so drags begun over other windows do not
                // pan this monitor.
                if (ManagerUI.ManagerUI.MouseOverWindow == this && context.action.phase == UnityEngine.InputSystem.InputActionPhase.Started)
                {
                    dragging = true;
                }

                if (context.action.phase == UnityEngine.InputSystem.InputActionPhase.Canceled)
                {
                    dragging = false;
                }
                break;

            case "ScrollWheel":

                if (ManagerUI.ManagerUI.MouseOverWindow == this)
                {
                    // The scroll y value is divided by 600, so a 120-step scroll from scale 1
                    // gives 1.2. Any result below 1 snaps back to 1, so the view cannot shrink
                    // below its normal size.
                    float scale = monitorRectTransform.localScale.x + context.action.ReadValue<Vector2>().y / 600;

                    if (scale >= 1)
                    {
                        monitorRectTransform.localScale = new Vector3(scale, scale, 1);
                    }
                    else
                    {
                        monitorRectTransform.localScale = Vector3.one;
                    }
                }
                break;

            case "PointDelta":
                if (dragging)
                {
                    Vector2 delta = context.action.ReadValue<Vector2>();
                    // Pans by moving the pivot against the pointer motion, scaled down by the
                    // zoom. A delta of (100, 0) at scale 2 lowers pivot x by 100 / 2 × 0.005 =
                    // 0.25.
                    monitorRectTransform.pivot -= delta / monitorRectTransform.localScale.x * 0.005f;
                }
                break;
        }
    }

    private void OnMonitorSourceValueChanged(object obj, System.EventArgs args)
    {
        UpdateToggleSourceOutput();
    }

    private void OnShowHistogramValueChanged(object obj, System.EventArgs args)
    {
        UpdateToggleShowHistogram();
        UpdateMonitor();
    }

    private void UpdateToggleSourceOutput()
    {
        // Any non-zero monitor source counts as showing the output.
        toggleSourceOutput.SetIsOnWithoutNotify(dataMaterialChromaKeyer.GetMonitorSource() == 0 ? false : true);
    }

    private void UpdateToggleShowHistogram()
    {
        toggleShowHistogramOff.SetIsOnWithoutNotify(!dataMaterialChromaKeyer.GetShowHistogram());
        toggleShowHistogramOn.SetIsOnWithoutNotify(dataMaterialChromaKeyer.GetShowHistogram());
    }

    public IEnumerator WaitTextureInitialization()
    {
        monitor.color = Color.black;
        // The monitor stays black until the keyer has made its texture.
        yield return new WaitUntil(()=> dataMaterialChromaKeyer.RenderTextureMonitor != null);
        UpdateMonitor();
    }

    private void UpdateMonitor()
    {
        // In mask view the black tint hides the image, leaving it black on a white background.
        if (showMask)
        {
            monitor.color = Color.black;
            monitorBackground.color = Color.white;
        }
        else
        {
            monitor.color = Color.white;
            monitorBackground.color = backgroundColor;
        }

        // The texture is read from the keyer on every call, not cached in this window.
        monitor.texture = dataMaterialChromaKeyer.RenderTextureMonitor;
    }

    private void ResetView()
    {
        monitorRectTransform.localScale = Vector3.one;
        // Zero puts the pivot at the bottom-left corner.
        monitorRectTransform.pivot = Vector2.zero;
    }

    public override void Close()
    {
        // Stops a texture wait that is still running, so UpdateMonitor is not called after the
        // window closes.
        StopAllCoroutines();
        // The keyer is null if only the override Initialize has run.
        if (dataMaterialChromaKeyer != null)
        {
            dataMaterialChromaKeyer.GetSettingMonitorSource().ValueChanged -= OnMonitorSourceValueChanged;
            dataMaterialChromaKeyer.GetSettingShowHistogram().ValueChanged -= OnShowHistogramValueChanged;
            dataMaterialChromaKeyer.GetSettingShowMonitor().Value = false;
        }

        ManagerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
        base.Close();
    }
}
