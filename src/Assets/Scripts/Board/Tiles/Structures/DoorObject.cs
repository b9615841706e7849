/*
 * Animates a two-leaf sliding door and clears the fog planes attached to it. OpenCloseRoutine
 * plays a sound, slides both leaves open, holds them for a second and slides them shut, shaping
 * each slide with openCurve.
 */
using System.Collections;
using UnityEngine;

public class DoorObject : MonoBehaviour
{
    public Transform frame;
    public Transform door1;
    public Transform door2;

    public GameObject fogOfWar1;
    public GameObject fogOfWar2;

    public AnimationCurve openCurve;

    public Sound sound;

    public void OpenClose()
    {
        // Each call starts its own coroutine; nothing stops an earlier one still running.
        StartCoroutine(OpenCloseRoutine());
    }

    public IEnumerator OpenCloseRoutine()
    {
        sound.Play(sound.audioClips[0], -1f);

        float moveTimer = 0;
        while (moveTimer < 1)
        {
            // Advancing by deltaTime × 5 makes each slide take about 0.2 s; on the last step the
            // timer can pass 1, so openCurve is evaluated slightly beyond 1.
            moveTimer += Time.deltaTime * 5;
            // The leaves move apart in local x, door1 to +0.75 and door2 to -0.75.
            door1.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(0.75f, 0, 0), openCurve.Evaluate(moveTimer));
            door2.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(-0.75f, 0, 0), openCurve.Evaluate(moveTimer));
            yield return null;
        }
        // The door stays open for one second before closing.
        yield return new WaitForSeconds(1f);
        moveTimer = 0;
        while (moveTimer < 1)
        {
            moveTimer += Time.deltaTime * 5;
            // Closing runs the same curve with start and end swapped.
            door1.localPosition = Vector3.Lerp(new Vector3(0.75f, 0, 0), Vector3.zero, openCurve.Evaluate(moveTimer));
            door2.localPosition = Vector3.Lerp(new Vector3(-0.75f, 0, 0), Vector3.zero, openCurve.Evaluate(moveTimer));
            yield return null;
        }
    }

    public void RevealFogOfWar()
    {
        fogOfWar1.SetActive(false);
        fogOfWar2.SetActive(false);
    }
}
