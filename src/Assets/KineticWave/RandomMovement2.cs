using UnityEngine;

public class RandomMovement2 : MonoBehaviour {

	// Max amount to vary position/rotation in local coordinate space
	public Vector3 maxPosition;
	public Vector3 maxRotation;
	
	public Vector3 positionSpeed; // How fast the position will vary on the given axis
	public Vector3 rotationSpeed; // How fast the rotation will vary on the given axis

	// One Perlin noise object will be reused and mutated to prevent 
	// allocation during runtime
	private Perlin perlin;

	// Will store the values used to set localPosition and localRotation
	private Vector3 currentPosition;
	private Vector3 currentRotation;
	
	// Will keep track of Perlin noise position (xyz) for position and rotation
	private Vector3 positionOffset;
	private Vector3 rotationOffset;
	
	private Vector3 startingPosition, startingRotation;
	
	// Use this for initialization
	void Start () 
	{
		// Initialize position & rotation offsets
		positionOffset.x = Random.Range(0, 1000);
		positionOffset.y = Random.Range(0, 1000);
		positionOffset.z = Random.Range(0, 1000);
		
		rotationOffset.x = Random.Range(0, 1000);
		rotationOffset.y = Random.Range(0, 1000);
		rotationOffset.z = Random.Range(0, 1000);
		
		startingPosition = this.transform.localPosition;
		startingRotation = this.transform.localEulerAngles;	
		
		perlin =  new Perlin();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// With speed zero the axis sits at a fixed offset sampled at that offset.
		currentPosition.x = perlin.Noise(Time.time * positionSpeed.x + positionOffset.x) * maxPosition.x;
		currentPosition.y = perlin.Noise(Time.time * positionSpeed.y + positionOffset.y) * maxPosition.y;
		currentPosition.z = perlin.Noise(Time.time * positionSpeed.z + positionOffset.z) * maxPosition.z;
		
		currentRotation.x = perlin.Noise(Time.time * rotationSpeed.x + rotationOffset.x) * maxRotation.x;
		currentRotation.y = perlin.Noise(Time.time * rotationSpeed.y + rotationOffset.y) * maxRotation.y;
		currentRotation.z = perlin.Noise(Time.time * rotationSpeed.z + rotationOffset.z) * maxRotation.z;
		
		// Always start plus noise, never added to the last frame, so motion does not drift. It
		// does override any other change to the local pose.
		this.transform.localPosition = startingPosition + currentPosition;
		this.transform.localRotation = Quaternion.Euler(startingRotation + currentRotation);
	}
}
