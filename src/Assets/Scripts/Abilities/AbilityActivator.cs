using UnityEngine;

public class AbilityActivator : MonoBehaviour {
}
