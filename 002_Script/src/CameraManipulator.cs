/*
 * Turns raw input into gesture callbacks: one-finger drag deltas, two-finger pinch distance
 * changes, touch begin and touch end. Update must run once per frame. It keeps the last screen
 * position and the last pinch distance between calls, so each callback receives the change since
 * the previous frame. On devices it reads touches; in the editor, a left-button drag stands in for
 * a single touch and the scroll wheel for a pinch.
 */
using UnityEngine;

internal class CameraManipulator 
{
	private bool _startMovingCamera = false;
	
	/// <summary>
	/// -1 means there is no baseline pinch distance yet.
	/// </summary>
	private float _zoomDist = -1.0f;
	private Vector3 _startPosInScreen = Vector3.zero;
	
	public delegate void VoidDelegate();
	public delegate void FloatDelegate(float delta);
	public delegate void Vector3Delegate(Vector3 delta);
	
	public  Vector3Delegate OnSingleTouchMove = null;			// 单指滑动事件
	public  FloatDelegate	OnMultiTouchMove = null;			// 双指滑动时间
	public  VoidDelegate	OnSingleTouchBegin = null;			// 单指触碰事件
	public  VoidDelegate	OnTouchEnd = null;					// 结束触碰事件
	
	public CameraManipulator()
	{
		
	}
	
	public void Reset()
	{
		this._startMovingCamera = false;
		this._startPosInScreen  = Vector3.zero;
		
		this._zoomDist = -1.0f;
	}
	
	public void Update()
	{
		Vector3 currentPosInScreen = Vector3.zero;
		
		if (!Application.isEditor) 
		{
			if (Input.touchCount == 1)
			{
				// Also restarts the drag whenever it isn't active, for example when one finger
				// lifts during a pinch. The remaining finger then becomes the new origin, so the
				// view doesn't jump.
				if (Input.GetTouch(0).phase == TouchPhase.Began || !this._startMovingCamera)
				{
					this._startMovingCamera = true;
					this._startPosInScreen = Input.GetTouch(0).position;
					
					this._zoomDist = -1.0f;
					
					if (this.OnSingleTouchBegin != null)
						this.OnSingleTouchBegin();
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Moved && this._startMovingCamera) 
				{
					currentPosInScreen = Input.GetTouch(0).position;
					
					if (this.OnSingleTouchMove != null)
						this.OnSingleTouchMove(currentPosInScreen-this._startPosInScreen);
					
					this._startPosInScreen = currentPosInScreen;
				}
			}
			else if (Input.touchCount == 2)
			{
				// Cancelling the drag makes a later single touch start again through the begin
				// branch.
				this._startMovingCamera = false;
				
				if (Input.GetTouch(0).phase == TouchPhase.Moved) 
				{
					if (Input.GetTouch(1).phase == TouchPhase.Moved) {
						Vector3 touch_1_position = Input.GetTouch(0).position;
						Vector3 touch_2_position = Input.GetTouch(1).position;
						float newDist = Vector2.Distance(touch_1_position, touch_2_position);
						
						// The first frame only records the distance. Example: 150 is recorded,
						// then a frame at 170 sends +20.
						if(this._zoomDist<0)
							this._zoomDist = newDist;
						else {
							if (this.OnMultiTouchMove != null)
								this.OnMultiTouchMove(newDist - this._zoomDist);
							this._zoomDist = newDist;
						}
					}
				}
			}
			else
			{
				// With no touches or three or more, OnTouchEnd fires on every such frame, not just
				// once.
				this._startMovingCamera = false;
				this._zoomDist = -1.0f;
				
				if (this.OnTouchEnd != null)
						this.OnTouchEnd();
			}		
		}
		else if (Application.isEditor)
		{
			if (Input.GetMouseButtonDown(0))
			{
				this._startMovingCamera = true;
				this._startPosInScreen = Input.mousePosition;
				
				if (this.OnSingleTouchBegin != null)
					this.OnSingleTouchBegin();
				
			}
			else if (Input.GetMouseButton(0) && this._startMovingCamera) 
			{
				currentPosInScreen = Input.mousePosition;
				
				if (this.OnSingleTouchMove != null)
					this.OnSingleTouchMove(currentPosInScreen-this._startPosInScreen);
				
				this._startPosInScreen = currentPosInScreen;
				
			}
			else if (Input.GetAxis("Mouse ScrollWheel") != 0) 
			{
				float delScrollWheel = Input.GetAxis("Mouse ScrollWheel");
				
				if (this.OnMultiTouchMove != null)
					this.OnMultiTouchMove(delScrollWheel);
			}
			else 
			{
				// OnTouchEnd fires on every idle frame in the editor as well.
				this._startMovingCamera = false;
				
				if (this.OnTouchEnd != null)
						this.OnTouchEnd();
			}
	
		}

	}
}
