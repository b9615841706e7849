/*
 * At start, discards any inherited rotation and tilts the object 90 degrees about X.
 */
using UnityEngine;

public class MinimapItem : MonoBehaviour {
	void Start() {

        transform.rotation = Quaternion.identity;
        transform.Rotate(90.0f, 0.0f, 0.0f);
	}
}
