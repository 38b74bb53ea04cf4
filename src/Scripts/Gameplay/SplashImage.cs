/*
 * Sizes a centred splash image to cover the canvas while keeping the sprite texture's aspect
 * ratio, then destroys it after one second. Awake caches the grandparent canvas RectTransform and
 * centres the anchors and pivot. Start then runs the sizing on Android, the Windows editor and
 * iPhone; on other platforms the image keeps its authored size.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashImage: MonoBehaviour
{
    RectTransform canvasRT;
    Image img;
    RectTransform imgRT;

    private void Awake()
    {
        // Requires the canvas to be the image's grandparent.
        canvasRT = transform.parent.parent.GetComponent<RectTransform>();
        img = transform.GetComponent<Image>();
        imgRT = transform.GetComponent<RectTransform>();

        imgRT.anchorMin = Vector2.one * 0.5f;
        imgRT.anchorMax = Vector2.one * 0.5f;
        imgRT.pivot = Vector2.one * 0.5f;
    }

    private void Start()
    {
        ProcessBgImg();
        Destroy(gameObject, 1f);
    }

    void ProcessBgImg()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            ProcessBgImg_for_android();
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ProcessBgImg_for_android();
        }
    }

    void ProcessBgImg_for_android()
    {
        Vector2 sizeDelta = new Vector2();
        Vector2 imgSize = new Vector2(img.sprite.texture.width, img.sprite.texture.height);
        Vector2 canvasSize = canvasRT.sizeDelta;

        // Cover fit: when the image is relatively taller than the canvas, widths match and the
        // height overflows, otherwise heights match. For example, a 1000x2000 texture on a
        // 1080x1920 canvas has ratio 2 > 1.78, so it becomes 1080x2160.
        if (imgSize.y / imgSize.x > canvasSize.y / canvasSize.x)
        {
            sizeDelta.x = canvasSize.x;
            sizeDelta.y = imgSize.y * (sizeDelta.x / imgSize.x);
        }
        else
        {
            sizeDelta.y = canvasSize.y;
            sizeDelta.x = imgSize.x * (sizeDelta.y / imgSize.y);
        }
        imgRT.sizeDelta = sizeDelta;
    }

    void ProcessBgImg_for_ios()
    {
        Vector2 canvasSize = canvasRT.sizeDelta;
        imgRT.sizeDelta = canvasSize;
    }
}
