/*
 * On Awake, stretches this object along one axis so an image of imageWidth by imageHeigt matches
 * the screen's aspect. The accumulated local scales of all ancestors are divided out. It runs
 * once, so later resolution changes are not followed.
 */
using UnityEngine;

/// <summary>
/// 屏幕适配脚本：将挂载的节点的大小进行缩放，适配屏幕的大小，当屏幕大小大于指定图片的分辨率大小时，进行等比缩放
/// </summary>
public class CP_ImageAdjustToScreenRatio : MonoBehaviour
{
    public int imageWidth = 960;
    public int imageHeigt = 640;

    private void _Adjust()
    {
        // 挂载节点的缩放比
        Vector3 scaleFactor = Vector3.one;

        // 获取屏幕分辨率
        Vector2 resolution = new Vector2((float)Screen.width / (float)Screen.height, 1.0f);

        // 屏幕大小大于指定图片的分辨率大小时，进行等比缩放
        float imageAspecRatio = (float)imageWidth / (float)imageHeigt;

        float xfactor = 1.0f, yFactor = 1.0f, zFactor = 1.0f;

        // 屏幕进行x方向缩放
        if (resolution.x > imageAspecRatio)
        {
            // Example: a 960x640 image (1.5) on a 16:9 screen (1.778) gets x factor 1.185; on 4:3
            // (1.333) it gets y factor 1.125 instead.
            xfactor = resolution.x / imageAspecRatio;
        }
        // 屏幕进行y方向缩放
        else
        {
            yFactor = imageAspecRatio / resolution.x;
        }

        scaleFactor = new Vector3(xfactor, yFactor, zFactor);

        // 计算父节点影响本节点的缩放
        Vector3 parentScalor = Vector3.one;

        Transform parentTranform = gameObject.transform.parent;

        // A plain product of ancestor localScale values that ignores rotation; a zero component in
        // any ancestor makes the division below infinite.
        while (parentTranform != null)
        {
            parentScalor = Vector3.Scale(parentScalor, parentTranform.localScale);
            parentTranform = parentTranform.parent;
        }

        // 将挂载节点的缩放 除以 父节点对它的影响
        gameObject.transform.localScale = new Vector3(scaleFactor.x / parentScalor.x, scaleFactor.y / parentScalor.y, scaleFactor.z / parentScalor.z);
    }

    void Awake()
    {
        _Adjust();
    }
}
