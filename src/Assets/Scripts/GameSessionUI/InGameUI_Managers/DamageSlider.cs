/*
 * Animates one floating damage number. Initialize parents it under a health UI, stacks it by index
 * and starts a coroutine. The coroutine colors and signs the text, raises and fades it over about
 * 1.5 seconds, then removes it from the parent's list and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DamageSlider : MonoBehaviour {

    public Text damageText;
    public Text damageTextSizer;
    public LayoutElement damageSpacer;
    public CanvasGroup damageFader;

    public AnimationCurve damageMoveCurve;
    public AnimationCurve damageFadeCurve;

    public Color[] damageColors;

    public Text critText;
    public Text colorBonusText;
    public GameObject critObject;
    public GameObject colorBonusObject;

    public IEnumerator damageAnimationRoutine;
    public CreatureHealthUI parentUI;

    public void Initialize(DamageData damageData, Transform parent, CreatureHealthUI newParentUI, int index)
    {
        transform.GetComponent<RectTransform>().SetParent(parent);
        // Each earlier slider lifts the start by 40 units, so index 2 gives y = 36.5 + 80 = 116.5.
        transform.localPosition = new Vector3(0, 36.5f + index * 40, 0);
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        parentUI = newParentUI;

        damageAnimationRoutine = DamageAnimationRoutine(damageData);
        StartCoroutine(damageAnimationRoutine);
    }

    public IEnumerator DamageAnimationRoutine(DamageData damageData)
    {
        ResetDamageAnimation();
        critObject.SetActive(damageData.crit);
        // The color bonus badge shows only when the damage color matches the target's color.
        colorBonusObject.SetActive(damageData.color == damageData.target.color);
        // The color enum value indexes damageColors, so the array needs an entry for each color
        // value used.
        critText.color = damageColors[(int)damageData.color];
        colorBonusText.color = damageColors[(int)damageData.color];

        // A negative amount shows with a plus and zero or more with a minus, so -5 becomes "+5"
        // and 12 becomes "-12".
        if (damageData.amount < 0)
        {
            damageText.text = "+" + Mathf.Abs(damageData.amount).ToString();
        }
        else
        {
            damageText.text = "-" + Mathf.Abs(damageData.amount).ToString();
        }

        damageTextSizer.text = damageText.text;
        damageText.color = damageColors[(int)damageData.color];

        float timer = 0;

        while (timer < 1)
        {
            // Dividing by 1.5 lets timer reach 1 after about 1.5 seconds, which keeps the curve
            // input in 0..1. The last step can pass 1 slightly.
            timer += Time.deltaTime / 1.5f;

            // The spacer's minimum height follows the move curve, scaled by 60.
            damageSpacer.minHeight = damageMoveCurve.Evaluate(timer) * 60;
            damageFader.alpha = damageFadeCurve.Evaluate(timer);

            yield return null;
        }

        ResetDamageAnimation();
        parentUI.damageSliders.Remove(this.gameObject);
        Destroy(this.gameObject);
    }

    public void ResetDamageAnimation()
    {
        damageFader.alpha = 0;
        damageSpacer.minHeight = 0;
        critObject.SetActive(false);
        colorBonusObject.SetActive(false);
    }
}
