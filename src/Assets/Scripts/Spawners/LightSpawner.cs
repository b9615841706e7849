/*
 * Holds a vertex baker, baking groups, vertex lights and a private board field, and its
 * SpawnLights method has an empty body.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class LightSpawner : MonoBehaviour
{
    public VertexBaker baker;
    public List<VertexBakingGroup> groups;
    public List<VertexLight> lights;

    Board board;

    public void SpawnLights()
    {
    }
}
