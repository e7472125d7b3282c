using UnityEngine;

/// <summary>
/// The capture square drawn over the camera picture on "Player". Dragging it moves it in x and y; its
/// position and size against the picture give the pixels that CaptureLogic crops.
/// </summary>
public class CaptureQuadDrag : MonoBehaviour
{
    public CaptureLogic captureLogic;
    Vector3 screenPoint, offset; // for OnMouseDown & OnMouseDrag

    void OnMouseDown()
    {
        screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
    }

    void OnMouseDrag()
    {
        Vector3 curPosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z)) + offset;
        // Z stays as it is so the square keeps in front of the picture.
        transform.position = new Vector3(curPosition.x, curPosition.y, transform.position.z);
    }

    /// <summary>
    /// Bottom-left pixel, in the picture's own pixels, of the square this quad covers. A mirrored axis of the
    /// picture (a negative scale on "Player") is counted from the other side. The result keeps the square of
    /// side height * captureAreaScale inside the picture, since GetPixels fails otherwise.
    /// </summary>
    public Vector2 GetPixelPositions()
    {
        GameObject plane = GameObject.Find("Player");
        WebCamTexture picture = plane.renderer.material.mainTexture as WebCamTexture;
        Bounds planeBounds = plane.renderer.bounds;
        Bounds quadBounds = renderer.bounds;
        int side = (int)(picture.height * captureLogic.captureAreaScale);

        float u = (quadBounds.min.x - planeBounds.min.x) / planeBounds.size.x;
        float v = (quadBounds.min.y - planeBounds.min.y) / planeBounds.size.y;
        if (plane.transform.localScale.x < 0)
        {
            u = (planeBounds.max.x - quadBounds.max.x) / planeBounds.size.x;
        }
        if (plane.transform.localScale.z < 0)
        {
            v = (planeBounds.max.y - quadBounds.max.y) / planeBounds.size.y;
        }

        int x = Mathf.RoundToInt(u * picture.width);
        int y = Mathf.RoundToInt(v * picture.height);
        x = System.Math.Max(0, System.Math.Min(x, picture.width - side));
        y = System.Math.Max(0, System.Math.Min(y, picture.height - side));
        return new Vector2(x, y);
    }
}
