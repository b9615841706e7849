/*
 * Builds the Initialization scene. The Initialization object includes only the platform chosen on
 * the command line and gets an AirConsole prefab. Each manager is placed on its own persistent
 * object, and PlayerMaterialManager receives one placeholder material set per material ID name.
 */
using System.Collections.Generic;
using UnityEngine;
using NDream.AirConsole;

public static class InitializationScene
{
    public static void Build()
    {
        Initialization init = new GameObject("Initialization").AddComponent<Initialization>();
        init.platformsToInclude = new List<PlatformManager.Platform> { GameScenes.platform };
        init.airConsolePrefab = GameScenes.Prefab("AirConsole", typeof(AirConsole));

        Persistent<GameOptions>();
        Persistent<PlayerConnectionManager>();
        Persistent<InGameDisconnectManager>();
        Persistent<AirConsoleManager>();
        // Sound.OnDestroy leaves AirConsole.onReady on every platform: on Debug the AirConsole object is here too
        if (GameScenes.platform != PlatformManager.Platform.AirConsole) Persistent<AirConsole>();

        PlayerMaterialManager materials = Persistent<PlayerMaterialManager>();
        // One set per name in materialIDNames. Each set holds a single Body material, the same ID
        // that NewCreature's MaterialAssigner uses in LevelGen.
        materials.materialSets = new MaterialSet[materials.materialIDNames.Length];
        for (int i = 0; i < materials.materialSets.Length; i++)
        {
            MaterialSet set = new MaterialSet();
            set.setName = materials.materialIDNames[i];
            set.materialIDPairs = new List<MaterialIDPair> { new MaterialIDPair { materialID = "Body", material = GameScenes.BlankMaterial() } };
            materials.materialSets[i] = set;
        }
    }

    /// <summary>
    /// Each component gets its own object named after its type. The object is marked
    /// DontDestroyOnLoad, so it outlives scene loads.
    /// </summary>
    static T Persistent<T>() where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }
}
