/*
 * Serializable pairing of a parent GameObject with a list of DebugItemUI entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerItemSelectors
{
    public GameObject parentObject;
    public List<DebugItemUI> itemUIs;
}
