/*
 * Shows a spinning ring on a creature. Enable shrinks every other creature's ring, then grows this
 * one while it spins; Disable shrinks it and stops the spin. switchRoutine holds the running grow
 * or shrink, so a new switch stops the old one and lerps from whatever scale the ring had reached.
 */
using System.Collections;
using UnityEngine;

public class CreatureRing : MonoBehaviour
{
  public Transform ringTransform;
  public Creature creature;
  public float spinSpeed = 90;
  public float growTime = 0.2f;
  public float shrinkTime = 0.1f;

  private IEnumerator switchRoutine;
  private IEnumerator spinRoutine;

  private void Awake()
  {
    // The ring starts hidden until Enable grows it.
    ringTransform.localScale = Vector3.zero;
  }

  public IEnumerator Spin()
  {
    while (true)
    {
      // spinSpeed is in degrees per second, so 90 gives a quarter turn each second.
      ringTransform.Rotate(0, spinSpeed * Time.deltaTime, 0);
      yield return null;
    }
  }

  public void Enable()
  {
    // Coroutines cannot start on an inactive object, so the call does nothing then.
    if (!gameObject.activeInHierarchy) { return; }
    for (int i = 0; i < GameSession.instance.allCreatures.Count; i++)
    {
      if (GameSession.instance.allCreatures[i] != creature)
      {
        GameSession.instance.allCreatures[i].creatureRing.Disable();
      }
    }

    if (switchRoutine != null) { StopCoroutine(switchRoutine); }
    switchRoutine = EnableRoutine();
    StartCoroutine(switchRoutine);
  }

  public void Disable()
  {
    if (!gameObject.activeInHierarchy) { return; }
    if (switchRoutine != null) { StopCoroutine(switchRoutine); }
    switchRoutine = DisableRoutine();
    StartCoroutine(switchRoutine);
  }

  public void StartSpin()
  {
    if (spinRoutine != null) { StopCoroutine(spinRoutine); }
    spinRoutine = Spin();
    StartCoroutine(spinRoutine);
  }

  public void StopSpin()
  {
    if (spinRoutine != null) { StopCoroutine(spinRoutine); }
    spinRoutine = null;
  }

  public IEnumerator EnableRoutine()
  {
    StartSpin();
    var startingScale = ringTransform.localScale;
    float elapsedTime = 0;
    
    while(elapsedTime < growTime)
    {
      elapsedTime += Time.deltaTime;
      // On the last frame t can pass 1; Vector3.Lerp clamps it, and the assignment after the loop
      // snaps to exactly full scale.
      float t = elapsedTime / growTime;
      ringTransform.localScale = Vector3.Lerp(startingScale, Vector3.one, t);
      yield return null;
    }
    ringTransform.localScale = Vector3.one;
  }

  public IEnumerator DisableRoutine()
  {
    var startingScale = ringTransform.localScale;
    float elapsedTime = 0;

    while (elapsedTime < shrinkTime)
    {
      elapsedTime += Time.deltaTime;
      float t = elapsedTime / shrinkTime;
      ringTransform.localScale = Vector3.Lerp(startingScale, Vector3.zero, t);
      yield return null;
    }
    ringTransform.localScale = Vector3.zero;
    // The spin is stopped only once the ring has fully shrunk.
    StopSpin();
  }
}
