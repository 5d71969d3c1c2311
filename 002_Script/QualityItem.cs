/*
 * One entry of QualityLevelSetter: the objects that are shown from this quality level up.
 */
using UnityEngine;

[System.Serializable]
public class QualityItem
{
    public QualityLevel quality = QualityLevel.Low;
    public GameObject[] gameobjects = new GameObject[0];
}
