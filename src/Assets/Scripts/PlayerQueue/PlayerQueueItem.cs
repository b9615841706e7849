/*
 * One row of the turn-queue panel: it shows a creature's health as text and on a 0–10 bar that
 * eases toward the current value every frame. It also slides its own panel in through a coroutine
 * that the queue manager starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerQueueItem : MonoBehaviour {
    public Image background;
    public Text PlayerName;
    public Text actionsValue;
    public Text hpValue;
    public Slider healthSlider;
    public Creature creature;
    public Slider slider;
    public float animationSpeed;
    void Update() {
        if (creature != null) {
            hpValue.text = creature.health.ToString();
            // The bar target is the Map.map result for health between 0 and
            // GetMaxHealthValue(true), spread onto 0–10. The bar moves at most animationSpeed
            // units per second toward it.
            healthSlider.value = Mathf.MoveTowards(healthSlider.value, Map.map((float)creature.health, 0f, (float)creature.GetMaxHealthValue(true), 0f, 10f), Time.deltaTime * animationSpeed);
        }
    }

    public void SetPlayerHealth() {
        hpValue.text = creature.health.ToString();
        // Snaps the bar with no easing, and uses maxHealth where Update uses
        // GetMaxHealthValue(true).
        healthSlider.value = Map.map((float)creature.health, 0f, (float)creature.maxHealth, 0f, 10f);
    }

    /// <summary>
    /// The loop ends only on an exact match. MoveTowards lands exactly on target, so the coroutine
    /// finishes.
    /// </summary>
    public IEnumerator Slide(float target) {
        while (slider.value != target) {
            slider.value = Mathf.MoveTowards(slider.value, target, Time.deltaTime * animationSpeed * 2.0f);
            yield return null;
        }
    }
}
