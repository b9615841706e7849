/*
 * Builds the main menu scene in code: a canvas root holding an animated background, the start,
 * player-join and loading screens and the story sequence, plus separate root objects for the
 * glitch, the difficulty icon, the gun manager and the menu manager. Build creates each object,
 * fills its public fields and links the objects together. The menu manager ends up holding the
 * background, the three screens, the sounds and the story manager. The story manager holds the
 * glitch and four title players. Four player slots run through the per-slot arrays by a shared
 * index, with their colours copied from one static table, and TitlePlayer builds each title player
 * with its creature, heads, rings and gun wired to one another.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
    /// <summary>
    /// Four colours, one per player index 0 to 3; every user below takes a Clone, so each gets its
    /// own array, and changing one leaves the others and this table untouched.
    /// </summary>
    static readonly Color[] colors = { new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 1f), new Color(0.2f, 1f, 0.3f), new Color(1f, 0.9f, 0.2f) };

    public static void Build()
    {
        // Root of the UI: the background, the three screens and the story are built under it,
        // while the glitch, difficulty icon, gun manager and menu manager are made as separate
        // root objects.
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));

        BackgroundAnimation background = GameScenes.UI(canvas, "Background", typeof(BackgroundAnimation)).GetComponent<BackgroundAnimation>();
        // The background image is a child of the Background object, beside the three layers made
        // next.
        background.background = GameScenes.UI(background.gameObject, "BackgroundImage", typeof(CanvasGroup)).GetComponent<RectTransform>();
        background.layers = new RectTransform[3];
        for (int i = 0; i < background.layers.Length; i++)
        {
            background.layers[i] = GameScenes.UI(background.gameObject, "Layer" + i, typeof(CanvasGroup)).GetComponent<RectTransform>();
        }
        background.amplitude = 1f;
        background.offset = 0.5f;
        background.speed = 1f;
        background.size = 0.05f;

        // Made here but handed only to the story manager further down.
        Glitch glitch = new GameObject("Glitch").AddComponent<Glitch>();
        glitch.staticImages = new Sprite[] { GameScenes.BlankSprite() };
        glitch.changePositonRange = 5f;
        glitch.createDoubleRange = 5f;

        // the master picks the difficulty in the menu (GameOptions.SetDifficulty): its icon is here
        DifficultyUI difficulty = new GameObject("DifficultyUI", typeof(MeshRenderer), typeof(DifficultyUI)).GetComponent<DifficultyUI>();
        difficulty.difficultyRenderer = difficulty.GetComponent<MeshRenderer>();
        difficulty.textures = new Texture[] { GameScenes.BlankTexture(), GameScenes.BlankTexture(), GameScenes.BlankTexture() };

        GunManager gunManager = new GameObject("GunManager").AddComponent<GunManager>();
        // One prefab per index, each named by casting the index to Gun.GunType; for an index the
        // enum does not define, ToString gives the digits, so 3 would give "3".
        gunManager.gunPrefabs = new GunObject[4];
        for (int i = 0; i < gunManager.gunPrefabs.Length; i++)
        {
            GameObject gun = GameScenes.Prefab(((Gun.GunType)i).ToString(), typeof(MeshRenderer), typeof(GunObject));
            gunManager.gunPrefabs[i] = gun.GetComponent<GunObject>();
            gunManager.gunPrefabs[i].meshRenderer = gun.GetComponent<MeshRenderer>();
        }
        // Albedo and emission start from the same four colours, as separate copies.
        gunManager.AlbedoColor = (Color[])colors.Clone();
        gunManager.emissionColor = (Color[])colors.Clone();

        MainMenuManager menu = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
        menu.background = background;
        menu.startScreen = GameScenes.Group(canvas, "StartScreen");
        menu.playerJoinScreen = GameScenes.Group(canvas, "PlayerJoinScreen");
        menu.loadingScreen = GameScenes.Group(canvas, "LoadingScreen");
        // Only the join and loading screens are set to zero alpha here; the start screen keeps
        // whatever alpha Group gives it.
        menu.playerJoinScreen.alpha = 0f;
        menu.loadingScreen.alpha = 0f;
        // Alpha1 to Alpha4 line up with slots 0 to 3.
        menu.debugPlayerJoinKeys = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 };
        menu.playerColors = (Color[])colors.Clone();
        // These six per-slot arrays are filled by index in the loop below, so they, the join keys
        // and the player colours must all keep the same length of four.
        menu.playerHeads = new CanvasGroup[4];
        menu.playerJoinImages = new Image[4];
        menu.playerJoinText = new Text[4];
        menu.playerSliders = new Slider[4];
        menu.innerTriangles = new Image[4];
        menu.outterTriangles = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            // Each slot is a child of the join screen's object, so its head, image, text, slider
            // and triangles sit inside that screen.
            GameObject slot = GameScenes.UI(menu.playerJoinScreen.gameObject, "PlayerSlot" + i);
            menu.playerHeads[i] = GameScenes.Group(slot, "Head");
            menu.playerJoinImages[i] = GameScenes.Image(slot, "JoinImage");
            menu.playerJoinImages[i].color = Color.black;
            menu.playerJoinText[i] = GameScenes.Text(slot, "JoinText", "SELECT");
            menu.playerSliders[i] = GameScenes.Slider(slot, "Slider");
            // Needs the slider from GameScenes.Slider to have a fillRect carrying an Image;
            // otherwise GetComponent gives null and setting the colour throws.
            menu.playerSliders[i].fillRect.GetComponent<Image>().color = Color.black;
            menu.innerTriangles[i] = GameScenes.Image(slot, "InnerTriangle");
            // The inner triangle starts disabled while the outer one stays enabled.
            menu.innerTriangles[i].enabled = false;
            menu.outterTriangles[i] = GameScenes.Image(slot, "OuterTriangle");
        }
        menu.slideSpeed = 2f;
        menu.startGameSlider = GameScenes.Slider(menu.playerJoinScreen.gameObject, "StartGameSlider");
        menu.infoText = GameScenes.Text(menu.playerJoinScreen.gameObject, "InfoText", "AT LEAST 1 PLAYER REQUIRED TO PLAY");
        menu.easingCurve = GameScenes.Linear();
        menu.menuMusic = GameScenes.Sound(menu.gameObject, "MenuMusic", Sound.SoundType.Music, 60f);
        // Takes the Sound's first clip, so it must have at least one; the chained assignment on
        // the next line sets both loop and playOnAwake to true.
        menu.menuMusic.audioSource.clip = menu.menuMusic.audioClips[0];
        menu.menuMusic.audioSource.loop = menu.menuMusic.audioSource.playOnAwake = true;
        menu.UIAudio = GameScenes.Sound(menu.gameObject, "UIAudio", Sound.SoundType.SoundFX, 0.2f, 0.2f);
        menu.ambienceAudio = GameScenes.Sound(menu.gameObject, "Ambience", Sound.SoundType.SoundFX, 30f);

        // The story sits under the canvas, is reachable from the menu through storyManager, and
        // shares the glitch built above.
        StoryManager story = GameScenes.UI(canvas, "Story", typeof(StoryManager)).GetComponent<StoryManager>();
        menu.storyManager = story;
        story.glitch = glitch;
        story.backgroundCanvas = GameScenes.Group(story.gameObject, "StoryBackground");
        story.prologueLines = new Text[4];
        story.prologueLineDups = new Text[4];
        story.prologueMasks = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            // Each prologue line carries a Text and a CanvasGroup, with its double and mask built
            // as its children.
            story.prologueLines[i] = GameScenes.UI(story.gameObject, "Line" + i, typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            story.prologueLines[i].text = "Line " + (i + 1);
            story.prologueLineDups[i] = GameScenes.Text(story.prologueLines[i].gameObject, "Double");
            story.prologueMasks[i] = GameScenes.Image(story.prologueLines[i].gameObject, "Mask");
        }
        story.storyTextIntroSound = GameScenes.Sound(story.gameObject, "StoryTextSound", Sound.SoundType.SoundFX);
        story.textSound = GameScenes.SilentClip(0.5f);
        story.scanLineSlider = GameScenes.Slider(story.gameObject, "ScanLines");
        story.scanLineSpeed = 0.5f;
        story.lightColors = (Color[])colors.Clone();
        // Index i pairs a title player with its light and with lightColors[i].
        story.players = new Player[4];
        story.playerLights = new Light[4];
        for (int i = 0; i < 4; i++)
        {
            story.players[i] = TitlePlayer(i);
            story.playerLights[i] = new GameObject("PlayerLight" + i).AddComponent<Light>();
        }
    }

    /// <summary>
    /// Builds one title player on a single object carrying Animator, CreatureAnimator, Creature,
    /// CreatureGun, MaterialAssigner and Player, links them to one another and to child objects,
    /// and returns only the Player; the other components are reached through its object.
    /// </summary>
    static Player TitlePlayer(int index)
    {
        GameObject go = new GameObject("TitlePlayer" + index, typeof(Animator), typeof(CreatureAnimator), typeof(Creature), typeof(CreatureGun), typeof(MaterialAssigner), typeof(Player));
        Creature creature = go.GetComponent<Creature>();
        creature.creatureAnimator = go.GetComponent<CreatureAnimator>();
        creature.creatureAnimator.animator = go.GetComponent<Animator>();
        // Starts empty; the body's renderer is assigned to player.bodyRenderer, not added to this
        // list.
        creature.bodyRenderers = new List<Renderer>();

        Player player = go.GetComponent<Player>();
        GameObject body = GameScenes.Child(go, "Body", typeof(MeshRenderer));
        player.bodyRenderer = body.GetComponent<MeshRenderer>();
        // The only material pair ties the id "Body" to the Body child; the heads and rings are not
        // in it.
        go.GetComponent<MaterialAssigner>().materialObjectPairs = new List<MaterialObjectPair> { new MaterialObjectPair { materialID = "Body", gameObjects = new List<GameObject> { body } } };
        player.heads = new List<GameObject>();
        player.headRenderers = new List<Renderer>();
        player.playerRings = new List<CreatureRing>();
        // Four heads and four rings are added in index order, so heads[i], headRenderers[i] and
        // playerRings[i] belong together.
        for (int i = 0; i < 4; i++)
        {
            GameObject head = GameScenes.Child(go, "Head" + i, typeof(MeshRenderer));
            player.heads.Add(head);
            player.headRenderers.Add(head.GetComponent<MeshRenderer>());
            CreatureRing ring = GameScenes.Child(go, "Ring" + i, typeof(CreatureRing)).GetComponent<CreatureRing>();
            // Each ring points back to this object's Creature, as the CreatureGun does below.
            ring.creature = creature;
            ring.ringTransform = GameScenes.Child(ring.gameObject, "RingMesh").transform;
            player.playerRings.Add(ring);
        }

        CreatureGun creatureGun = go.GetComponent<CreatureGun>();
        creatureGun.creature = creature;
        creatureGun.gunParent = GameScenes.Child(go, "GunParent").transform;
        // Gun and GunItem share one child object, and the item's gun field is set to that same
        // Gun.
        GameObject gunItem = GameScenes.Child(go, "GunItem", typeof(Gun), typeof(GunItem));
        creatureGun.currentGunItem = gunItem.GetComponent<GunItem>();
        creatureGun.currentGunItem.gun = gunItem.GetComponent<Gun>();
        return player;
    }
}
