/*
 * Captures part or all of the screen into textures kept in a static cache by key, and can save
 * each one as a PNG under the persistent data path. Capture requests arrive as messages while the
 * component is enabled. A coroutine waits for the end of the frame, renders a camera with the
 * requested culling mask into a render texture and reads the chosen rectangle. It then broadcasts
 * success and calls a script function with the key and path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Bundles the arguments of a region capture so they can travel as one message payload.
/// </summary>
public class UT_CaptureCameraParam
{
	public GameObject go;
	public Vector2 size;
	public string filename;
	public int mask;
	public string key;

	public UT_CaptureCameraParam(GameObject go, Vector2 size, string filename, int mask, string key)
	{
		this.go = go;
		this.size = size;
		this.filename = filename;		
		this.mask = mask;
		this.key = key;
	}
}

public class UT_CaptureCamera : MonoBehaviour {

	public Camera cam;
	static bool we_flag = true;
    /// <summary>
    /// Shared by all instances. Each texture is owned here and is destroyed when replaced or when
    /// any instance is disabled.
    /// </summary>
    public static Dictionary<string, Texture2D> dic = new Dictionary<string, Texture2D>();
	
	void Awake()
	{
		if (cam == null)
		{
            // Without an assigned camera, region captures and full-screen captures that pass no
            // camera use the game's UI camera.
            cam = Game.Instance().UiCamera.GetComponent<Camera>();
		}
	}
	
	void OnEnable()
	{
        MessageHelper.AddListener(MessageName.MN_CAPTURE_SCREEN, new MessageHandler<UT_CaptureCameraParam>(OnRecvCaptureCamera));
        MessageHelper.AddListener(MessageName.MN_CAPTURE_FULLSCREEN, new MessageHandler<string, int, string, Camera>(OnRecvCaptureFullScreen));
	}

	void OnDisable()
	{
        MessageHelper.RemoveListener(MessageName.MN_CAPTURE_SCREEN, new MessageHandler<UT_CaptureCameraParam>(OnRecvCaptureCamera));
        MessageHelper.RemoveListener(MessageName.MN_CAPTURE_FULLSCREEN, new MessageHandler<string, int, string, Camera>(OnRecvCaptureFullScreen));
		
		foreach(var kp in dic)
		{
			if(kp.Value != null)
			{
				Destroy(kp.Value);
			}
		}
		
		dic.Clear();
	}
	
	public void OnRecvCaptureCamera(UT_CaptureCameraParam param)
	{
		if(param != null)
		{
			CaptureCamera(param.go, param.size, param.filename, param.mask, param.key);
		}
	}
	
	public void CaptureCamera(GameObject go, Vector2 size, string filename, int mask, string key)
	{
		string path = string.Empty;
		// An empty filename leaves the path empty, and an empty path later skips writing a file.
		if (!string.IsNullOrEmpty(filename))
		{
			path = Application.persistentDataPath + "/" + filename;
		}
		
		Rect rect = GetRect(go.transform, size);
		
		StartCoroutine(_captureCamera(rect, path, mask, key, null));
	}
	
	public void OnRecvCaptureFullScreen(string filename, int mask, string key, Camera camera)
	{
		CaptureFullScreen(filename, mask, key, camera);
	}

	public void CaptureFullScreen(string filename, int mask, string key, Camera camera)
	{
		string path = string.Empty;
		if (!string.IsNullOrEmpty(filename))
		{
			path = Application.persistentDataPath + "/" + filename;
		}
		
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);
		
		StartCoroutine(_captureCamera(rect, path, mask, key, camera));
	}
	
	private Rect GetRect(Transform trans, Vector2 size)
	{
		Vector3 worldSize = new Vector3(size.x, size.y);
		
		Vector3 oldPos = trans.localPosition;
		// The offset is half the size in the transform's local space, so size is measured in the
		// parent's local units.
		Vector3 leftPos = oldPos - worldSize / 2;
		
		// The transform moves briefly to each corner so the corner can be projected, then is put
		// back before returning.
		trans.localPosition = leftPos;
		Vector3 screenLeftPos = cam.WorldToScreenPoint(trans.position);

        Vector3 rightPos = oldPos + worldSize / 2;
		trans.localPosition = rightPos;
		Vector3 rightTopPos = cam.WorldToScreenPoint(trans.position);

		trans.localPosition = oldPos;
		
		//left, top
        Vector3 screenSize = rightTopPos - screenLeftPos;
		Vector2 start;
		start = new Vector2();
		start.x = screenLeftPos.x;
		// The y is measured from the bottom, as ReadPixels expects. Corners projected at (100, 200)
		// and (300, 350) on a 1000-pixel-high screen give a rect at (100, 200) sized 200 by 150.
		start.y = screenLeftPos.y;
		
		return new Rect(start.x, start.y, screenSize.x, screenSize.y);
	}
	
	IEnumerator _captureCamera(Rect rect, string filepath, int mask, string key, Camera selfCamera)
	{
        // Waiting for the end of the frame lets the current frame finish before the extra render.
        yield return new WaitForEndOfFrame();
		
		Camera useCamera = selfCamera;
		if (useCamera == null)
		{
			useCamera = cam;
		}
		
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
        useCamera.targetTexture = rt;

		int oriMask = useCamera.cullingMask;
		useCamera.cullingMask = mask;
        useCamera.Render();
		useCamera.cullingMask = oriMask;

		// ReadPixels reads from the active render texture, so it is set before the read and
		// cleared afterwards.
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);		
		screenShot.ReadPixels(rect, 0, 0);
		screenShot.Apply();
		
		useCamera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);

		// A capture under an existing key replaces the older texture and destroys it.
		if(dic.ContainsKey(key))
		{
			Texture2D cache = dic[key];
			dic.Remove(key);
			Destroy(cache);
		}
		
		dic.Add(key, screenShot);

		if(!string.IsNullOrEmpty(filepath))
		{
			File.WriteAllBytes(filepath, screenShot.EncodeToPNG());
		}
		
        MessageHelper.Broadcast(MessageName.MN_CAPTURE_SCREEN_SUCCESS, key);
        VALSANEX.Singleton<ScriptMgr>.Instance().CallLua("CallSystem", new object[] { "system_misc", "capture_camera_success", key, filepath });
	}

    public static Texture2D GetCaptureTexture(string key)
    {
        if ((dic == null))
        {
            return null;
        }

        if (dic.ContainsKey(key))
        {
            return dic[key];
        }

        return null;
    }
}
