/*
 * Collects the MeshFilters and VertexLights found under configured root transforms and bakes light
 * into mesh vertex colors. ResetMeshes must run before BakeGroup: it rebuilds both lists, zeroes
 * every mesh's colors and sets the operation count. BakeGroup then adds each active light into
 * every mesh in turn, spreading the work over frames. It reports progress against the totals held
 * by VertexBaker.instance, so that instance must exist and its totals must be set first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VertexBakingGroup : MonoBehaviour
{
    public List<Transform> meshFilterTransforms;
    public List<Transform> vertexLightTransforms;

    public List<MeshFilter> meshFilters;
    public List<VertexLight> vertexLights;

    public int numOperations = 0;
    public int numOperationsSoFar = 0;

    public int completionPercent;

    public IEnumerator BakeGroup()
    {
        // The global totals are captured once, so this group's progress is measured from the work
        // that earlier groups already finished.
        int totalOperationsSoFar = VertexBaker.instance.numOperationsSoFar;
        int totalOperations = VertexBaker.instance.numOperations;
        numOperationsSoFar = 0;

        for (int l = 0; l < vertexLights.Count; l++)
        {
            // Initialize vertex light
            VertexLight tempLight = vertexLights[l];
           // An inactive light is skipped, but it still counts toward numOperations and still
           // costs one yield below.
           if (tempLight.gameObject.activeInHierarchy) {
                // This re-reads the light's current world position, because VertexLight caches it.
                tempLight.Initialize();
                for (int m = 0; m < meshFilters.Count; m++) {
                    BakeMesh(meshFilters[m], tempLight);

                    // Progress updates only when m is 0, 10, 20 and so on, adding 10 each time.
                    // With 25 meshes, each light adds 30, which can exceed the real count of 25.
                    // The clamp keeps the percentage within 0 to 100.
                    if (m % 10 == 0) {
                        numOperationsSoFar += (10);
                        completionPercent = (int)Map.map(totalOperationsSoFar + numOperationsSoFar, 0f, totalOperations, 0, 100);
                        completionPercent = Mathf.Clamp(completionPercent, 0, 100);

                        if (LoadingScreen.instance != null) {
                            LoadingScreen.instance.ChangeText("Baking lights  " + completionPercent.ToString() + "%");
                        }
                        // Yielding lets the loading screen redraw between chunks of meshes.
                        yield return null;
                    }
                }
            }
            yield return null;
        }

        // The exact count is added, rather than the rounded progress counter, so the next group
        // starts from a precise offset.
        VertexBaker.instance.numOperationsSoFar += numOperations;
        yield return null;
    }

    public void SetNumberOfOperations()
    {
        // The count is meshes times lights, including lights that BakeGroup will skip as inactive.
        numOperations = meshFilters.Count * vertexLights.Count;
    }

    /// <summary>
    /// Each child is checked here and again as the parent of the recursive call. The Contains test
    /// is what keeps each MeshFilter in the list only once.
    /// </summary>
    public void AddChildrenToMeshFilters(Transform parent)
    {
        MeshFilter tempMeshFilter = parent.GetComponent<MeshFilter>();
        if (tempMeshFilter != null)
        {
            if (!meshFilters.Contains(tempMeshFilter))
            {
                meshFilters.Add(tempMeshFilter);
            }
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            MeshFilter childTempMeshFilter = child.GetComponent<MeshFilter>();
            if (childTempMeshFilter != null)
            {
                if (!meshFilters.Contains(childTempMeshFilter))
                {
                    meshFilters.Add(childTempMeshFilter);
                }
            }
            AddChildrenToMeshFilters(child);
        }
    }

    /// <summary>
    /// Uses the same recursive walk as for mesh filters, with Contains preventing duplicate lights.
    /// </summary>
    public void AddChildrenToVertexLights(Transform parent)
    {
        VertexLight tempVertexLight = parent.GetComponent<VertexLight>();

        if (tempVertexLight != null)
        {
            if (!vertexLights.Contains(tempVertexLight))
            {
                vertexLights.Add(tempVertexLight);
            }
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);

            VertexLight childTempVertexLight = child.GetComponent<VertexLight>();
            if (childTempVertexLight != null)
            {
                if (!vertexLights.Contains(childTempVertexLight))
                {
                    vertexLights.Add(childTempVertexLight);
                }
            }
            AddChildrenToVertexLights(child);
        }
    }

    public void ResetMeshes()
    {
        // Both lists are rebuilt from scratch, so entries added by hand in the inspector are
        // replaced.
        meshFilters = new List<MeshFilter>();
        for (int i = 0; i < meshFilterTransforms.Count; i++)
        {
            AddChildrenToMeshFilters(meshFilterTransforms[i]);
        }

        vertexLights = new List<VertexLight>();
        for (int i = 0; i < vertexLightTransforms.Count; i++)
        {
            AddChildrenToVertexLights(vertexLightTransforms[i].transform);
        }

        for (int i = 0; i < meshFilters.Count; i++)
        {
            MeshFilter tempMeshFilter = meshFilters[i];
            // Resetting every vertex color to zero lets the additive bake start from black.
            // Reading MeshFilter.mesh gives each filter its own mesh instance.
            tempMeshFilter.mesh.colors = new Color[tempMeshFilter.mesh.vertexCount];
        }

        SetNumberOfOperations();
    }

    public void BakeMesh(MeshFilter meshFilter, VertexLight vertexLight)
    {
        int vertices = meshFilter.mesh.vertexCount;
        Color[] colors = meshFilter.mesh.colors;

        // A mesh with no color array gets a zeroed array sized to its vertex count.
        if (colors == null || colors.Length <= 0)
        {
            colors = new Color[vertices];
        }

        Transform meshFilterTransform = meshFilter.transform;

        for (int vertex = 0; vertex < vertices; vertex++)
        {
            // Vertices and normals move to world space, because lights store a world position.
            Vector3 worldPoint = meshFilterTransform.TransformPoint(meshFilter.mesh.vertices[vertex]);
            Vector3 worldNormal = meshFilterTransform.TransformDirection(meshFilter.mesh.normals[vertex]);

            Color lightColor = vertexLight.GetColorAtPoint(worldPoint, worldNormal);

            // Colors add up, so overlapping lights sum their contributions and a channel can
            // exceed 1.
            if (lightColor != Color.black)
            {
                colors[vertex] += lightColor;
            }
        }

        // The edited array must be assigned back for the mesh to receive the new colors.
        meshFilter.mesh.colors = colors;
    }
}
