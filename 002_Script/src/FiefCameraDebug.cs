/*
 * Switches Camera.main between the FastBloom and FastMobileBloomDOF effects, or turns both off.
 */
using UnityEngine;

public class FiefCameraDebug : MonoBehaviour {
    void Start() {
    }

    void ShowBloomOld(GameObject go) {
        FastMobilePostProcessing.FastMobileBloomDOF fastDOF = Camera.main.gameObject.GetComponent<FastMobilePostProcessing.FastMobileBloomDOF>();
        FastBloom fastBloom = Camera.main.gameObject.GetComponent<FastBloom>();
        // Each handler changes nothing unless both components are on the camera, so the two
        // effects are never left half switched.
        if (fastDOF == null || fastBloom == null) {
            return;
        }

        fastDOF.enabled = false;
        fastBloom.enabled = true;
    }

    void ShowBloomNew(GameObject go) {
        FastMobilePostProcessing.FastMobileBloomDOF fastDOF = Camera.main.gameObject.GetComponent<FastMobilePostProcessing.FastMobileBloomDOF>();
        FastBloom fastBloom = Camera.main.gameObject.GetComponent<FastBloom>();
        if (fastDOF == null || fastBloom == null) {
            return;
        }

        fastBloom.enabled = false;
        fastDOF.enabled = true;
    }


    void HideBloom(GameObject go) {
        FastMobilePostProcessing.FastMobileBloomDOF fastDOF = Camera.main.gameObject.GetComponent<FastMobilePostProcessing.FastMobileBloomDOF>();
        FastBloom fastBloom = Camera.main.gameObject.GetComponent<FastBloom>();
        if (fastDOF == null || fastBloom == null) {
            return;
        }

        fastBloom.enabled = false;
        fastDOF.enabled = false;
    }
}
