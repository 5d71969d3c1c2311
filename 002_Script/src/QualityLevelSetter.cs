/*
 * Turns groups of scene objects on or off to match a graphics quality level that arrives through
 * the QualitySetterBehavior override. Each entry in qualitySetters pairs a minimum quality with
 * its objects, and UseQualityLevel activates or deactivates every object of every entry.
 */
using UnityEngine;

public class QualityLevelSetter : QualitySetterBehavior
{
    public QualityItem[] qualitySetters = new QualityItem[0];

    public override void UseQualityLevel(QualityLevel currentQuality)
    {
        // Very_Low is handled exactly like Low, so it shows and hides the same entries.
        if ((int)currentQuality == (int)QualityLevel.Very_Low)
            currentQuality = QualityLevel.Low;


        for (int i = 0, max = qualitySetters.Length; i < max; i++)
        {
            // An entry stays on at its own quality and every higher one. An entry marked Medium is
            // active for Medium and High and inactive for Low. Null slots are skipped.
            if ((int)currentQuality >= (int)qualitySetters[i].quality)
                for (int j = 0, max2 = qualitySetters[i].gameobjects.Length; j < max2; j++)
                {
                    if (qualitySetters[i].gameobjects[j] == null)
                        continue;

                    if (!qualitySetters[i].gameobjects[j].activeSelf)// to prevent coroutine conflict
                        qualitySetters[i].gameobjects[j].SetActive(true);
                }
            else
                for (int j = 0, max2 = qualitySetters[i].gameobjects.Length; j < max2; j++)
                {
                    if (qualitySetters[i].gameobjects[j] == null)
                        continue;

                    qualitySetters[i].gameobjects[j].SetActive(false);
                    if (qualitySetters[i].gameobjects[j].activeSelf)// to prevent coroutine conflict
                        qualitySetters[i].gameobjects[j].SetActive(false);
                }
        }
    }
}
