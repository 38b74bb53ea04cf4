/*
 * Keeps a marker image's x position in step with the fill amount of a progress image.
 */
using UnityEngine.UI;
using UnityEngine;
public class ProgressBarAdapter : MonoBehaviour
{
    public float startPosX;
    public float endPosX;
    public Image imageProgressNode;
    public Image imagePointNode;
    private Vector3 posApply;

    void Start()
    {
        posApply = imagePointNode.rectTransform.anchoredPosition;
    }

    void Update()
    {
        // A fillAmount of 0 puts the marker at startPosX and 1 puts it at endPosX; y and z keep
        // their starting values.
        posApply.x = Mathf.Lerp(startPosX, endPosX, imageProgressNode.fillAmount);

        imagePointNode.rectTransform.anchoredPosition = posApply;
    }

}
