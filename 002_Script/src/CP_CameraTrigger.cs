/*
 * Trigger volume that retargets a follow camera. When a collider with a CameraCtrl enters, it
 * saves the camera's current targets and change durations for height, Y rotation and FOV, then
 * applies whichever of the three its flags turn on. On exit it restores all three saved targets
 * with their saved durations. The saved values are single fields, so a second CameraCtrl entering
 * before the first exits overwrites them.
 */
using UnityEngine;

class CP_CameraTrigger : MonoBehaviour
{
//#################################################

public bool m_bChangeHeight = false;
public float m_fTargetHeight = 3.72f;
public float m_fHeightChangeDuration = 1;

public bool m_bChangeYRot = false;
public float m_fTargetYRot = 0;
public float m_fYRotChangeDuration = 1;

public bool m_bChangeFOV = false;
public float m_fTargetFOV = 60;
public float m_fFOVChangeDuration = 1;

private float m_fPrevYRot;
private float m_fPrevFOV;
private float m_fPrevHeight;
private float m_fPrevHeightChangeDuration;
private float m_fPrevYRotChangeDuration;
private float m_fPrevFOVChangeDuration;

//#################################################
void OnTriggerEnter ( Collider other )
{
    CameraCtrl cameraCtrl = other.GetComponent<CameraCtrl>();
	if( cameraCtrl == null )
	{
		return;
	}
    
    // Saved before any change so that exit can return to exactly these targets and blend times.
    m_fPrevYRot = cameraCtrl.m_kFollowCamera.GetTargetCamYRot();
    m_fPrevYRotChangeDuration = cameraCtrl.m_kFollowCamera.GetYRotChangeDuration();
    
    m_fPrevHeight = cameraCtrl.m_kFollowCamera.GetTargetCamHeight();
    m_fPrevHeightChangeDuration = cameraCtrl.m_kFollowCamera.GetCamHeightChangeDuration();
    
    m_fPrevFOV = cameraCtrl.m_kFollowCamera.GetTargetFOV();
    m_fPrevFOVChangeDuration = cameraCtrl.m_kFollowCamera.GetFOVChangeDuration();

	if( m_bChangeHeight )
	{
        cameraCtrl.m_kFollowCamera.SetTargetHeight( m_fTargetHeight, m_fHeightChangeDuration );
	}

	if( m_bChangeYRot )
	{
        cameraCtrl.m_kFollowCamera.SetTargetRot ( m_fTargetYRot, m_fYRotChangeDuration );		
	}

    if (m_bChangeFOV)
    {
        cameraCtrl.m_kFollowCamera.SetTargetFOV(m_fTargetFOV, m_fFOVChangeDuration);
    }
}

void OnTriggerExit ( Collider other )
{
    CameraCtrl cameraCtrl = other.GetComponent<CameraCtrl>();
	if( cameraCtrl == null )
	{
		return;
	}

    // All three are restored regardless of the flags; for a property that was not changed, this
    // sets again the target it already had.
    cameraCtrl.m_kFollowCamera.SetTargetHeight(m_fPrevHeight, m_fPrevHeightChangeDuration);
    cameraCtrl.m_kFollowCamera.SetTargetRot(m_fPrevYRot, m_fPrevYRotChangeDuration);
    cameraCtrl.m_kFollowCamera.SetTargetFOV(m_fPrevFOV, m_fPrevFOVChangeDuration);
}
};
