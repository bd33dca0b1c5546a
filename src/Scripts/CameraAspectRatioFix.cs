/*
 * Letterboxes or pillarboxes the attached camera so its viewport keeps a 16:9 shape, centred on
 * the screen.
 */
using UnityEngine;

public class CameraAspectRatioFix : MonoBehaviour
{
    void Start()
    {
        Adjust();
    }

    public void Adjust()
    {
        Camera cam = GetComponent<Camera>();
        float targetAspect = 16f / 9f;
        float currentAspect = (float)Screen.width / Screen.height;
        // On a 4:3 screen this is 1.333 / 1.778 = 0.75, giving a viewport 75% tall with 12.5% bars
        // above and below.
        float scaleHeight = currentAspect / targetAspect;

        if (scaleHeight < 1f)
        {
            Rect rect = cam.rect;
            rect.width = 1f;
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1f - scaleHeight) / 2f;
            cam.rect = rect;
        }
        else
        {
            // A 21:9 screen (2.333) gives scaleWidth = 1.778 / 2.333 ≈ 0.76 and side bars of about
            // 12% each.
            float scaleWidth = 1f / scaleHeight;
            Rect rect = cam.rect;
            rect.width = scaleWidth;
            rect.height = 1f;
            rect.x = (1f - scaleWidth) / 2f;
            rect.y = 0;
            cam.rect = rect;
        }
    }
}
