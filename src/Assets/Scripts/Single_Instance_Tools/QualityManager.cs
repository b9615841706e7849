/*
 * Singleton, set in Awake, that toggles the ambient occlusion and anti-aliasing effects for a
 * quality level. Levels 0 and 1 turn both off, level 2 enables only anti-aliasing, and any other
 * value changes nothing.
 */
using UnityStandardAssets.CinematicEffects;
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    void Awake()
    {
        instance = this;
    }

    public static QualityManager instance;

    public AmbientOcclusion aoEffect;
    public AntiAliasing aaEffect;

    public void SetQualitySetting(int qualitySetting)
    {
        print("Quality set");
        if(qualitySetting == 0)
        {
            aoEffect.enabled = false;
            aaEffect.enabled = false;
        }
        else if(qualitySetting == 1)
        {
            aoEffect.enabled = false;
            aaEffect.enabled = false;
        }
        else if (qualitySetting == 2)
        {
            aoEffect.enabled = false;
            aaEffect.enabled = true;
        }
    }
}
