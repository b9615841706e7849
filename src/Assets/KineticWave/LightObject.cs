/*
 * Drives a set of Light components and Renderers from one color and intensity, and can pulse the
 * intensity each frame along a curve. Start has to run before ChangeColor or ChangeIntensity,
 * because both write into the MaterialPropertyBlock created there. Every change ends in
 * UpdateLight, which pushes color and activeIntensity to the lights and the shared block to the
 * surfaces.
 */
using UnityEngine;

public class LightObject : MonoBehaviour {

	public float intensity;
	
	public Color color;
	
	// Settings
	
	public bool pulsing;
	public float pulseLength;
	public float pulseModifier;
	public AnimationCurve pulseCurve;
	
	public Light[] lights;
	public Renderer[] surfaces;
	
	/// <summary>
	/// The value the lights actually receive; it equals intensity except while a pulse is running.
	/// </summary>
	float activeIntensity;
	
	MaterialPropertyBlock matProps;
	
	int colorID;
	int emissionID;
	
	float pulseTimer;
	
	// Use this for initialization
	void Start () {
		
		colorID = Shader.PropertyToID("_Color");
		emissionID = Shader.PropertyToID("_EmissionColor");
		
		activeIntensity = intensity;
		matProps = new MaterialPropertyBlock();
		matProps.SetColor(colorID, color);
		matProps.SetColor(emissionID, GetEmissionColorFromIntensity(intensity));
		
		UpdateLight();
	}
	
	// Update is called once per frame
	void Update () {
		
		if(pulsing)
		{
			if(pulseTimer > 0)
			{
				pulseTimer -= Time.deltaTime;
				// The curve is sampled at the remaining pulse time scaled by Map.map, then scaled
				// by pulseModifier and added on top of the base intensity.
				activeIntensity = pulseCurve.Evaluate(Map.map(pulseTimer, 0, pulseLength, 0, 1)) * pulseModifier + intensity;
		
				matProps.SetColor(emissionID, GetEmissionColorFromIntensity(activeIntensity));
				
				UpdateLight();
			}
			else
			{
				// When the timer runs out it only reloads, so the next pulse starts on the
				// following frame.
				pulseTimer = pulseLength;
			}
		}	
	}
	
	public void ChangeColor(Color _color)
	{
		color = _color;
		// Only _Color is rewritten here; _EmissionColor keeps the old color until ChangeIntensity
		// or a pulse frame recomputes it.
		matProps.SetColor(colorID, _color);
		UpdateLight();
	}
	
	public void ChangeIntensity(float _intensity)
	{
		intensity = _intensity;
		activeIntensity = _intensity;
		
		matProps.SetColor(emissionID, GetEmissionColorFromIntensity(_intensity));
		UpdateLight();
	}

	void UpdateLight(){

		if(lights.Length > 0)
		{
			for (int i = 0; i < lights.Length; i++)
			{
				lights[i].color = color;
				lights[i].intensity = activeIntensity;
			}
		}
		
		if(surfaces.Length > 0)
		{
			for (int i = 0; i < surfaces.Length; i++)
			{
				surfaces[i].SetPropertyBlock(matProps);
			}
		}
	}
	
	Color GetEmissionColorFromIntensity(float intensity)
	{
		// Color times float scales all four channels, so color (1, 0.5, 0, 1) at intensity 1 gives
		// (2, 1, 0, 2).
		return color * intensity * 2;
	}
}
