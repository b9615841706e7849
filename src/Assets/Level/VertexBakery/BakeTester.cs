/*
 * Each baking group under the linked VertexBaker rebuilds its mesh and light lists on Start, then
 * bakes as its own coroutine.
 */
using UnityEngine;

public class BakeTester : MonoBehaviour
{
    public VertexBaker baker;

    private void Start()
    {
        for (int i = 0; i < baker.bakingGroups.Count; i++)
        {
            VertexBakingGroup bg = baker.bakingGroups[i];
            bg.ResetMeshes();
            bg.StartCoroutine(bg.BakeGroup());
        }
    }
}
