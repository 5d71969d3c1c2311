/*
 * Component with no fields or methods, so attaching it has no runtime effect.
 */
using UnityEngine;

class CP_FrustumViewer : MonoBehaviour
{
};
