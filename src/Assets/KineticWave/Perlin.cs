using UnityEngine;

// 1-D gradient noise: a random slope at each whole number, blended smoothly in between (0 at whole numbers)
public class Perlin {

	private float[] gradients = new float[256];

	public Perlin ()
	{
		for (int i = 0; i < gradients.Length; i++)
		{
			gradients[i] = Random.Range(-1f, 1f);
		}
	}

	public float Noise (float x)
	{
		int cell = Mathf.FloorToInt(x);
		float t = x - cell;
		float a = gradients[cell & 255] * t;
		float b = gradients[(cell + 1) & 255] * (t - 1);
		float fade = t * t * t * (t * (t * 6 - 15) + 10);
		return a + fade * (b - a);
	}
}
