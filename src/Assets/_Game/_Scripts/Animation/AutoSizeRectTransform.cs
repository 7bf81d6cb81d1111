/*
 * Scales a UI rect uniformly so that content laid out for targetSize fits inside it, recalculating
 * in LateUpdate only after the transform changes or SetTargetSize asks for it.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AutoSizeRectTransform : MonoBehaviour
{
    [SerializeField]
    private bool keepRatio;
    [SerializeField]
    private bool keepWidht;
    [SerializeField]
    private bool keepHeight;
    [SerializeField]
    private Vector2 targetSize = new Vector2(1920, 1080);
    
    private RectTransform rectTransform;

    private float targetRatio;
    
    private Canvas rootCanvas;


    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // Requires a Canvas above this object. Its scale factor converts rect units into the sizes
        // compared with targetSize.
        rootCanvas = GetComponentInParent<Canvas>().rootCanvas;

        targetRatio = targetSize.x / targetSize.y;
    }


    void LateUpdate()
    {
        if (transform.hasChanged)
        {
            float elementRatio = rectTransform.rect.width / rectTransform.rect.height;

            float localScale = 1;
            // Fits the limiting side. For a 960 by 540 rect at scale factor 1 against a 1920 by
            // 1080 target, the ratios are equal, so the height branch gives 540 / 1080 = 0.5.
            // keepRatio takes precedence over keepWidht and keepHeight, and with none of them set
            // the scale is 1.
            if (keepRatio == true)
            {
                if (elementRatio < targetRatio)
                {
                    localScale = rectTransform.rect.width * rootCanvas.scaleFactor / targetSize.x;
                }
                else
                {
                    localScale = rectTransform.rect.height * rootCanvas.scaleFactor / targetSize.y;
                }
            }
            else if (keepWidht == true)
            {
                localScale = rectTransform.rect.width * rootCanvas.scaleFactor / targetSize.x;
            }
            else if (keepHeight == true)
            {
                localScale = rectTransform.rect.height * rootCanvas.scaleFactor / targetSize.y;
            }

            Vector3[] v = new Vector3[4];
            rectTransform.GetWorldCorners(v);
            Debug.Log(v[0]);
            Debug.Log(v[1]);
            Debug.Log(v[2]);
            Debug.Log(v[3]);

            Debug.Log(v[3].x - v[0].x);

            rectTransform.localScale = new Vector3(localScale, localScale, 1);

            // Setting localScale marks the transform as changed again, so the flag is cleared last
            // to avoid recalculating every frame.
            transform.hasChanged = false;
        }
    }


    /// <summary>
    /// The z of the argument is dropped when it is stored. The ratio is recomputed, and the next
    /// LateUpdate rescales the rect.
    /// </summary>
    public void SetTargetSize(Vector3 targetSize)
    {
        this.targetSize = targetSize;
        targetRatio = this.targetSize.x / this.targetSize.y;
        transform.hasChanged = true;
    }
}
