/*
 * Serializable inspector data: one class pairs an ability ID with a button, and the other groups
 * stat text fields with stat types and names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

[Serializable]
public class AbilityButtonPair
{
    public string abilityID;
    public Button button;
}

[Serializable]
public class StatPointValueTextGroup
{
    public List<Text> statPointValueText;
    public List<StatType> statTypes;
    public List<string> statTypeNames;
}
