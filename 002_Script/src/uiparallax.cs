/*
 * Moves or rotates its object relative to the pose it had at Awake. The editor branch follows the
 * mouse position and the device branch follows the gyroscope's gravity vector, and nothing moves
 * on low quality.
 */
using UnityEngine;

public class UIParallax : MonoBehaviour {	
	public enum ParallaxMode
	{
		POSITION = 1,
		ROTATION = 2
	};
	
	public ParallaxMode mode = ParallaxMode.POSITION;
	public float ratio = 2.0f;
	public bool editorMode = false;
	private bool _editorMode;
	private float PRESSURE_MAX;

	public bool reverse = false;
    private QualityLevel qualityLevel = QualityLevel.Low;
    private Vector3 initRot = Vector3.zero;
    private Vector3 initPos = Vector3.zero;
	
	// Use this for initialization
	void  Awake() 
	{
        // Quality level and initial pose are read once, so later changes are not picked up.
        qualityLevel = QualityManager.Instance().GetQualityLevel();
        initRot = transform.rotation.eulerAngles;
        initPos = transform.localPosition;
        _editorMode = editorMode;

        if (SystemInfo.supportsGyroscope)
            Input.gyro.enabled = true;
	}
	
	void  Start() 
	{
		// Runs once at Start, so only a touch already held then can trigger the vibration.
		if (Input.touchPressureSupported && Input.touchCount>0) 
		{
			PRESSURE_MAX = Input.GetTouch(0).maximumPossiblePressure;
			if (Input.GetTouch(0).pressure >= PRESSURE_MAX)
				Handheld.Vibrate();
		}
    }

    // Update is called once per frame
	void  Update() 
	{
        if (qualityLevel == QualityLevel.Low)
        {
            return;
        }
		
        if (_editorMode)
        {
            Vector3 pos = Input.mousePosition;

            if (mode == ParallaxMode.POSITION)
            {
                // Mouse height drives x and horizontal mouse position drives y. Example: ratio 2,
                // a 1000-wide screen and the mouse at (0, height/2) give an offset of (0, 1, 0);
                // the centre gives zero.
                transform.localPosition = initPos + new Vector3((pos.y - Screen.height / 2) / Screen.width * ratio, (Screen.width / 2 - pos.x) / Screen.width * ratio, 0);
            }
            else
            {
                transform.rotation = Quaternion.Euler((pos.y - Screen.height / 2) / Screen.width * ratio, (Screen.width / 2 - pos.x) / Screen.width * ratio, 0);
            }
        }
        else if (SystemInfo.supportsGyroscope)
        {
            if (mode == ParallaxMode.POSITION)
            {
                float tiltX = Input.gyro.gravity.x * ratio;
                float tiltY = Input.gyro.gravity.y * ratio;
                // Example: gravity x 0.5, ratio 2 and width 1000 give 0.5*2/1000*2 = 0.002.
                transform.localPosition = initPos + new Vector3(tiltX / Screen.width * ratio, tiltY / Screen.width * ratio, 0);
            }
            else
            {
                float tiltX = reverse ? -Input.gyro.gravity.x * ratio : Input.gyro.gravity.x * ratio;
                float tiltY = reverse ? -Input.gyro.gravity.y * ratio : Input.gyro.gravity.y * ratio;
                // Gravity y tilts around the x axis and gravity x around y, in degrees; ratio 2
                // and gravity (0.5, -0.5) add (-1, 1, 0), negated when reverse is set.
                Vector3 euler = initRot + new Vector3(tiltY, tiltX, 0);
                
                transform.rotation = Quaternion.Euler(euler.x, euler.y, euler.z);
            }
        }
	}
}
