using UnityEngine;
using VALSANEX;

internal class CP_SwingAroundPosition : MonoBehaviour
{
	/// <summary>
	/// The cached transform.
	/// </summary>
	private Transform _cachedTransform;

    public float xRange;

    public float yRange;

    public float zRange;

	/// <summary>
	/// The duration.
	/// </summary>
	public float duration;

	/// <summary>
	/// The type of the move.
	/// </summary>
	public MathUtils.EaseType moveType;

    /// <summary>
    /// The current time.
    /// </summary>
	private float currentTime = 0;

	/// <summary>
	/// The cached position.
	/// </summary>
    private Vector3 _cachedPosition;

	/// <summary>
	/// The move direction.
	/// </summary>
	private float moveDirection = 1;

	private float ratio = 0.5f;
	
    /// <summary>
    /// Start this instance.
    /// </summary>
	void Start()
	{
        _cachedTransform = transform;
        _cachedPosition = _cachedTransform.position;
	}

    /// <summary>
    /// Update this instance.
    /// </summary>
	void Update()
	{
		if(_cachedTransform == null)
		{
			return;
		}

		if(currentTime > duration || currentTime < -duration)
		{
			moveDirection *= -1;
		}
		
		currentTime += Time.deltaTime * moveDirection;
        currentTime = Mathf.Clamp(currentTime, -duration - 0.050f, duration + 0.050f);

        ratio = 0.5f + (currentTime / duration) * 0.5f;
		
		float x = MathUtils.ease(-xRange, xRange, ratio, moveType);
		float y = MathUtils.ease(-yRange, yRange, ratio, moveType);
		float z = MathUtils.ease(-zRange, zRange, ratio, moveType);
		
		_cachedTransform.position = _cachedPosition + new Vector3(x, y, z);
	}
}
