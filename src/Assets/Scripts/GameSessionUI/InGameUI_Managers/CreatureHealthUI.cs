/*
 * Shows a creature's current health on a tilted label each frame, and spawns a floating damage
 * slider each time the creature raises DamageTaken. Initialize must run before damage arrives,
 * because it creates the slider list and subscribes to the event. Each slider removes itself from
 * that list when its animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreatureHealthUI : MonoBehaviour
{

    public Creature creature;

    public Text healthText;
    public Text healthTextSizer;
    public GameObject eyeObject;
    public GameObject closedEyeObject;

    public GameObject damageSliderPrefab;

    public List<GameObject> damageSliders;

    void Update()
    {
        transform.rotation = Quaternion.Euler(45, 0, 0);

        healthText.text = creature.health.ToString();
        healthTextSizer.text = healthText.text;
    }

    public void Initialize()
    {
        damageSliders = new List<GameObject>();
        creature.DamageTaken += DamageAnimation;
    }

    void OnDestroy()
    {
        creature.DamageTaken -= DamageAnimation;
    }

    public void DamageAnimation(DamageData damageData)
    {
        GameObject newDamageSlider = Instantiate(damageSliderPrefab);
        newDamageSlider.GetComponent<DamageSlider>().Initialize(damageData, this.transform, this, damageSliders.Count);
        damageSliders.Add(newDamageSlider);
    }
}
