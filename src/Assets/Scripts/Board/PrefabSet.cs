/*
 * A named, serializable list of prefab GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PrefabSet
{
    public string name;
    public List<GameObject> prefabs;
}
