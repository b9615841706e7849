/*
 * Wanders a transform's local position and rotation around their starting values, with each axis
 * moving independently. Start launches one endless coroutine per axis whose radius or angle is
 * above zero. Each leg of that coroutine picks a random target around the origin and interpolates
 * toward it over the interval. The coroutines only write their own component of nextLocalPosition
 * or nextLocalRotation, and Update copies those shared vectors onto the transform every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomMovement : MonoBehaviour {

	[System.Serializable]
    public struct PosAnim
    {
        [HideInInspector]
        public Axis axis;
        public float radius;
        public float interval;

        public PosAnim(Axis _axis)
        {
            axis = _axis;
            this.radius = 0;
            this.interval = 0;
        }
    }

    [System.Serializable]
    public struct RotAnim
    {
        [HideInInspector]
        public Axis axis;
        public float angle;
        public float interval;

        public RotAnim(Axis _axis)
        {
            axis = _axis;
            this.angle = 0;
            this.interval = 0;
        }
    }
    /// <summary>
    /// Each field is bound to its axis at construction; the hidden axis is what the coroutines
    /// switch on.
    /// </summary>
    public PosAnim posX = new PosAnim(Axis.X);
    public PosAnim posY = new PosAnim(Axis.Y);
    public PosAnim posZ = new PosAnim(Axis.Z);
    public RotAnim rotX = new RotAnim(Axis.X);
    public RotAnim rotY = new RotAnim(Axis.Y);
    public RotAnim rotZ = new RotAnim(Axis.Z);

    Vector3 originPosition;
    Quaternion originRotation;

    /// <summary>
    /// Start value of the current leg on each axis, re-read from the transform whenever a new leg
    /// begins.
    /// </summary>
    float lastPosX;
    float lastPosY;
    float lastPosZ;
	
    float lastRotX;
    float lastRotY;
    float lastRotZ;

    /// <summary>
    /// Shared targets written by the coroutines; an axis with no coroutine keeps its starting
    /// value.
    /// </summary>
    Vector3 nextLocalPosition;
    Vector3 nextLocalRotation;


    void Start()
    {
        originPosition = transform.localPosition;
        originRotation = transform.localRotation;

        lastPosX = transform.localPosition.x;
        lastPosY = transform.localPosition.y;
        lastPosZ = transform.localPosition.z;

        lastRotX = transform.localRotation.eulerAngles.x;
        lastRotY = transform.localRotation.eulerAngles.y;
        lastRotZ = transform.localRotation.eulerAngles.z;

        nextLocalPosition = transform.localPosition;
        nextLocalRotation = transform.localRotation.eulerAngles;

        // The structs are passed by value, so changes to radius or interval after Start do not
        // reach the running coroutines.
        if (posX.radius > 0)
            StartCoroutine(AnimatePositionForever(posX));
        if (posY.radius > 0)
            StartCoroutine(AnimatePositionForever(posY));
        if (posZ.radius > 0)
            StartCoroutine(AnimatePositionForever(posZ));

        if (rotX.angle > 0)
            StartCoroutine(AnimateRotationForever(rotX));
        if (rotY.angle > 0)
            StartCoroutine(AnimateRotationForever(rotY));
        if (rotZ.angle > 0)
            StartCoroutine(AnimateRotationForever(rotZ));
    }

    void Update()
    {
        // This overwrites the local transform every frame, so changes made to it elsewhere are
        // replaced.
        transform.localPosition = nextLocalPosition;
        transform.localRotation = Quaternion.Euler(nextLocalRotation);
    }


    IEnumerator AnimatePositionForever(PosAnim pos)
    {
        while (true)
        {
            float target;
            switch (pos.axis)
            {
                case (Axis.X):
                    // Taking the current value as the leg's start lets consecutive legs join
                    // without a jump.
                    lastPosX = transform.localPosition.x;
                    // With radius 0.5 and origin x 2, the target falls between 1.5 and 2.5.
                    target = Random.Range(-pos.radius, pos.radius) + originPosition.x;
                    break;
                case (Axis.Y):
                    lastPosY = transform.localPosition.y;
                    target = Random.Range(-pos.radius, pos.radius) + originPosition.y;
                    break;
                case (Axis.Z):
                    lastPosZ = transform.localPosition.z;
                    target = Random.Range(-pos.radius, pos.radius) + originPosition.z;
                    break;
                default:
                    target = 0;
                    break;
            }

            // Waiting on the inner coroutine means a new target is chosen only after the previous
            // leg ends.
            yield return StartCoroutine(AnimatePositionOnce(pos, target));
        }
    }

    IEnumerator AnimatePositionOnce(PosAnim pos, float target)
    {
        float timer = 0;

        while (timer < pos.interval)
        {
            timer += Time.deltaTime;

            switch (pos.axis)
            {
                case (Axis.X):
                    // Mathf.Lerp clamps t to 1, so a frame that overshoots lands exactly on
                    // target; for example, interval 2 and timer 2.01 give t 1.005, which is
                    // clamped to 1.
                    nextLocalPosition.x = Mathf.Lerp(lastPosX, target, timer / pos.interval);
                    break;
                case (Axis.Y):
                    nextLocalPosition.y = Mathf.Lerp(lastPosY, target, timer / pos.interval);
                    break;
                case (Axis.Z):
                    nextLocalPosition.z = Mathf.Lerp(lastPosZ, target, timer / pos.interval);
                    break;
            }

            yield return null;
        }
    }

    IEnumerator AnimateRotationForever(RotAnim rot)
    {
        while (true)
        {
            float target;
            switch (rot.axis)
            {
                case (Axis.X):
                    // eulerAngles reports values in 0 to 360, while the target below can be
                    // negative, for example -15 to 15 around an origin of 0.
                    lastRotX = transform.localRotation.eulerAngles.x;
                    target = Random.Range(-rot.angle, rot.angle) + originRotation.eulerAngles.x;
                    break;
                case (Axis.Y):
                    lastRotY = transform.localRotation.eulerAngles.y;
                    target = Random.Range(-rot.angle, rot.angle) + originRotation.eulerAngles.y;
                    break;
                case (Axis.Z):
                    lastRotZ = transform.localRotation.eulerAngles.z;
                    target = Random.Range(-rot.angle, rot.angle) + originRotation.eulerAngles.z;
                    break;
                default:
                    target = 0;
                    break;
            }

            yield return StartCoroutine(AnimateRotationOnce(rot, target));
        }
    }

    IEnumerator AnimateRotationOnce(RotAnim rot, float target)
    {
        float timer = 0;

        while (timer < rot.interval)
        {
            timer += Time.deltaTime;

            switch (rot.axis)
            {
                case (Axis.X):
                    // LerpAngle takes the shorter way around the circle, so moving from 350 toward
                    // 10 passes through 0 rather than back through 180. It also clamps t, which
                    // lets the last frame finish exactly on target.
                    nextLocalRotation.x = Mathf.LerpAngle(lastRotX, target, timer / rot.interval);
                    break;
                case (Axis.Y):
                    nextLocalRotation.y = Mathf.LerpAngle(lastRotY, target, timer / rot.interval);
                    break;
                case (Axis.Z):
                    nextLocalRotation.z = Mathf.LerpAngle(lastRotZ, target, timer / rot.interval);
                    break;
            }

            yield return null;
        }
    }

}
