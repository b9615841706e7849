using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialObjectPair
{
	public string materialID;
	public List<GameObject> gameObjects;
}

[System.Serializable]
public class MaterialIDPair
{
	public string materialID;
	public Material material;
}

// custom structure to store materials and ids
// can set up some different material groups in the inspector to easliy change them at runtime
[System.Serializable]
public class MaterialSet
{
	public string setName;
	public List<MaterialIDPair> materialIDPairs;
}

public class MaterialAssigner : MonoBehaviour
{
	public List<MaterialObjectPair> materialObjectPairs;

	// assigns the materials to the gameobjects that are tagged with the same material id
	public void AssignMaterials(MaterialSet materialSet) {
		for (int i = 0; i < materialSet.materialIDPairs.Count; i++) {
			MaterialIDPair idPair = materialSet.materialIDPairs[i];
			// Find returns the first pair with this id, so later pairs with the same id are never
			// assigned.
			MaterialObjectPair foundPair = materialObjectPairs.Find(o => o.materialID == idPair.materialID);

			if (foundPair != null) {
				for (int j = 0; j < foundPair.gameObjects.Count; j++) {
					GameObject gO = foundPair.gameObjects[j];
					gO.GetComponent<Renderer>().material = idPair.material;	// assign the material to the object
				}
			}
		}
	}
}
