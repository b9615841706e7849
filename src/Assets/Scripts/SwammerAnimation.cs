/*
 * Pulses two layers' scale with sine waves that share speed and size but are phase-shifted by
 * offset.
 */
using UnityEngine;

public class SwammerAnimation : MonoBehaviour {
	public GameObject swarmer;
	public GameObject layer01;
	public GameObject layer02;
	public float amplitude;
	public float offset;
	public float speed;
	public float size;
	public float floatAmplitude;
	public float floatSpeed;
	public float floatSize;
	private float floatAmount;
	private float timer;
	private float scale;
	private float scale02;

	/// <summary>
	/// The swarmer's Y bobs around floatAmplitude while X and Z are kept. With amplitude 1 and size
	/// 0.2, scale swings between 0.8 and 1.2.
	/// </summary>
	void Update () {
		timer += Time.deltaTime;
		scale = amplitude + Mathf.Sin (timer * speed) * size;
		scale02 = amplitude + Mathf.Sin (timer * speed + offset) * size;
		layer01.transform.localScale = new Vector3 (scale, scale, scale);
		layer02.transform.localScale = new Vector3 (scale02, scale02, scale02);
		floatAmount = floatAmplitude + Mathf.Sin (timer * floatSpeed) * floatSize;
		swarmer.transform.position = new Vector3 (swarmer.transform.position.x, floatAmount, swarmer.transform.position.z);
	}
}
