using UnityEngine;
using System.Collections;

[System.Serializable]
public class AbilityLightSettings {
    public Color color = Color.black;
    public float intensity = 1f;
    public float length = 0.2f;
}

public class AbilityLightManager : MonoBehaviour {

    public static AbilityLightManager instance;

    public Light theLight;
    public Transform positioner;

    private void Awake()
    {
        instance = this;
    }

    public void ActivateAbilityLight(float delay, Vector3 position, float rotation, AbilityLightSettings settings)
    {
        StartCoroutine(ActivateAbilityLightRoutine(delay, position, rotation, settings));        
    }


    public IEnumerator ActivateAbilityLightRoutine(float delay, Vector3 position, float rotation, AbilityLightSettings settings)
    {
        if (settings.color != Color.black)
        {
            float tempTimer = 0;

            if (delay > 0f)
            {
                while (tempTimer < delay)
                {
                    tempTimer += Time.deltaTime;
                    yield return null;
                }

                tempTimer = 0;
            }

            theLight.enabled = true;
            theLight.color = settings.color;
            theLight.intensity = settings.intensity;

            positioner.position = position;
            positioner.rotation = Quaternion.Euler(0f, rotation, 0f);

            while (tempTimer < 1f)
            {
                tempTimer += Time.deltaTime / settings.length;
                theLight.intensity = Mathf.Lerp(settings.intensity, 0f, tempTimer);
                yield return null;
            }

            theLight.enabled = false;
        }
        yield return null;
    }
}
