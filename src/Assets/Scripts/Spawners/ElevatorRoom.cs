using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ElevatorRoom : MonoBehaviour
{
    public Transform heightObject;
    public GameObject doors;
    public Text floorText;
    public float startHeight = -4f;
    public float riseTime = 4f;

    // The elevator rises from below with its doors shut, then opens them
    public void PlayIntro()
    {
        StartCoroutine(RiseRoutine());
    }

    // The exit elevator waits at floor level with its doors open
    public void PlayOutro()
    {
        doors.SetActive(false);
    }

    public void SetFloorText(int floor)
    {
        floorText.text = "FLOOR " + floor;
    }

    IEnumerator RiseRoutine()
    {
        doors.SetActive(true);
        float timer = 0;
        while (timer < riseTime)
        {
            timer += Time.deltaTime;
            float t = Mathf.Clamp(timer / riseTime, 0f, 1f);
            Vector3 position = heightObject.localPosition;
            position.y = Mathf.Lerp(startHeight, 0f, t * t * (3f - 2f * t));
            heightObject.localPosition = position;
            yield return null;
        }
        doors.SetActive(false);
    }
}
