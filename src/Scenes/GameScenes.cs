/*
 * Supplies the host's scene builders and the placeholder objects they use. Register maps each
 * scene name to its Build method, so loading that name runs the builder. Prefab marks an object as
 * a prefab with StandIn, while Child parents it under another object. UI adds a RectTransform
 * before any other component. Program sets platform from the command line before calling Register,
 * and the builders read it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes
{
    public static PlatformManager.Platform platform = PlatformManager.Platform.Debug;

    public static void Register()
    {
        StandIn.RegisterScene("Initialization", InitializationScene.Build);
        StandIn.RegisterScene("MainMenu", MainMenuScene.Build);
        StandIn.RegisterScene("LevelGen", LevelGenScene.Build);
    }

    // Blank placeholder art
    public static Material BlankMaterial()
    {
        return new Material(Shader.Find("Standard"));
    }

    public static Mesh QuadMesh()
    {
        Mesh mesh = new Mesh();
        // A flat 1×1 quad in the XZ plane centred on the origin. Seen from above, both triangles
        // wind clockwise, which Unity draws as front faces, so the quad faces up along its
        // normals.
        mesh.vertices = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.normals = new Vector3[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
        return mesh;
    }

    public static AudioClip SilentClip(float seconds)
    {
        // The sample count is seconds × 44100, truncated; 0.5 s gives 22050 mono samples at 44.1
        // kHz.
        return AudioClip.Create("Silent", (int)(seconds * 44100), 1, 44100, false);
    }

    public static Texture2D BlankTexture()
    {
        return new Texture2D(1, 1);
    }

    public static Sprite BlankSprite()
    {
        // A sprite over the whole 1×1 texture, with its pivot at the centre.
        return Sprite.Create(BlankTexture(), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }

    public static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    }

    // Objects
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        StandIn.MarkPrefab(go);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        return go;
    }

    // UI objects (with a RectTransform)
    public static GameObject UI(GameObject parent, string name, params Type[] components)
    {
        // The RectTransform is added when the object is created, so every UI component added next
        // sits on a rect object.
        GameObject go = Child(parent, name, typeof(RectTransform));
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static Text Text(GameObject parent, string name, string text = "")
    {
        Text t = UI(parent, name, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(GameObject parent, string name)
    {
        return UI(parent, name, typeof(Image)).GetComponent<Image>();
    }

    public static CanvasGroup Group(GameObject parent, string name)
    {
        return UI(parent, name, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
    }

    public static Slider Slider(GameObject parent, string name)
    {
        Slider slider = UI(parent, name, typeof(Slider)).GetComponent<Slider>();
        // A Slider needs a rect for its fill, so a child Image named Fill provides one.
        slider.fillRect = Image(slider.gameObject, "Fill").GetComponent<RectTransform>();
        return slider;
    }

    // A Sound with its AudioSource and one silent clip per length given
    public static Sound Sound(GameObject parent, string name, Sound.SoundType type, params float[] clipSeconds)
    {
        // Builds a Sound on its own child object. Its AudioSource is wired in, it gets one clip
        // per length given, and its fade curve is linear; with no lengths the clip array is empty.
        GameObject go = Child(parent, name, typeof(AudioSource));
        Sound sound = go.AddComponent<Sound>();
        sound.type = type;
        sound.audioSource = go.GetComponent<AudioSource>();
        sound.audioClips = new AudioClip[clipSeconds.Length];
        for (int i = 0; i < clipSeconds.Length; i++)
        {
            sound.audioClips[i] = SilentClip(clipSeconds[i]);
        }
        sound.fadeCurve = Linear();
        return sound;
    }
}
