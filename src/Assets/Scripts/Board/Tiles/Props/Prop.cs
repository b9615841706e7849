/*
 * Prop whose EnableInfection switches on its assigned infection object.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
    public GameObject infectionObject;

    public void EnableInfection()
    {
        infectionObject.SetActive(true);
    }
}
