/*
 * Renders every camera into one shared off-screen texture and copies it to the screen at the end
 * of each frame. Awake creates the texture and hooks Camera.onPreRender, so each camera is pointed
 * at it just before it draws. A coroutine started from every Update waits for end of frame,
 * detaches all cameras and blits the texture to the back buffer. SetResolution rebuilds the
 * texture at a fraction of the screen size.
 */
using UnityEngine;
using System.Collections;

public class RenderTargetMgr : MonoBehaviour
{
    private RenderTexture _currentTarget;
    private RenderTextureFormat _format;
    private int _width;
    private int _height;
    private Camera[] _allCameras;
    private static int CameraCompareFunc(Camera left, Camera right)
    {
        // Orders higher depth first and never returns 0, so two cameras of equal depth compare as
        // 1.
        return (left.depth > right.depth) ? -1 : 1;
    }

    private void Awake()
    {
        _width = Screen.width;
        _height = Screen.height;
        _format = RenderTextureFormat.ARGB32;
        // Prefers half-float color when the device supports it and keeps ARGB32 otherwise.
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf))
        {
            _format = RenderTextureFormat.ARGBHalf;
        }
        Debug.Log("Use Color Format " + _format);

        _currentTarget = new RenderTexture(_width, _height, 24, _format);
        _currentTarget.antiAliasing = 1;
        _currentTarget.autoGenerateMips = false;
        Camera.onPreRender += OnCameraRenderBegin;
    }

    public void OnCameraRenderBegin(Camera cam)
    {
        // Set again before every camera render because OnFrameEnd clears all camera targets after
        // each frame.
        cam.targetTexture = _currentTarget;
    }

    private void Update()
    {
        StartCoroutine(OnFrameEnd());
    }

    private IEnumerator OnFrameEnd()
    {
        yield return new WaitForEndOfFrame();
        _allCameras = Camera.allCameras;
        for (int i = 0, imax = _allCameras.Length; i < imax; ++i)
        {
            _allCameras[i].targetTexture = null;
        }
        // A null destination makes Blit draw to the screen.
        Graphics.Blit(_currentTarget, null);
    }

    private void OnDestroy()
    {
        if (_currentTarget.IsCreated())
        {
            _currentTarget.Release();
        }
        Destroy(_currentTarget);
        _currentTarget = null;
        // The static event holds this instance, so it must be unhooked when the object is
        // destroyed.
        Camera.onPreRender -= OnCameraRenderBegin;
    }

    public void SetFormat(RenderTextureFormat format)
    {
        // An unsupported format is ignored. A supported one is used only by the next texture
        // SetResolution creates.
        if (SystemInfo.SupportsRenderTextureFormat(format))
        {
            _format = format;
        }
    }

    public void SetResolution(float factor)
    {
        if (_currentTarget != null)
        {
            _currentTarget.Release();
            Destroy(_currentTarget);
            // Truncates toward zero, e.g. 1920x1080 at factor 0.5 gives 960x540.
            _width = (int)(Screen.width * factor);
            _height = (int)(Screen.height * factor);
            _currentTarget = new RenderTexture(_width, _height, 24, _format);
        }
    }
}
