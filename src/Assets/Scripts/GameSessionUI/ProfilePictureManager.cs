/*
 * Keeps a default sprite behind a static instance that each Awake overwrites.
 */
using UnityEngine;

public class ProfilePictureManager : MonoBehaviour
{
    public static ProfilePictureManager instance;

    public Sprite defaultSprite;

    void Awake()
    {
        instance = this;
    }
}
