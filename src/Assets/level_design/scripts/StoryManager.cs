/*
 * Plays the title-screen prologue. ActivateStory sets up preview players for the connected slots,
 * then starts the scan lines, the background flicker and the text reveal. RevealText handles the
 * prologue lines one at a time: it fades each in, types it out, glitches it, holds it, and fades
 * it out unless it is the last line. GlitchOut reads the shared glitchSpeed field on every loop,
 * so RevealText can change the glitch rate while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryManager : MonoBehaviour
{
    public Text[] prologueLines;
    /// <summary>
    /// These caches hold four entries, and Awake sets the alpha of all four. The prologue therefore
    /// needs exactly four lines, each with a CanvasGroup.
    /// </summary>
    RectTransform[] prologueLinesRect = new RectTransform[4];
    CanvasGroup[] prologueLinesCanvas = new CanvasGroup[4];
    public Text[] prologueLineDups;
    RectTransform[] prologueLineDupsRect = new RectTransform[4];
    public Image[] prologueMasks;

    public BackgroundAnimation backgroundAnimation;

    public Player[] players;

    float glitchSpeed;
    public Sound storyTextIntroSound;
    public AudioClip textSound;

    public Slider scanLineSlider;
    public float scanLineSpeed;

    public CanvasGroup backgroundCanvas;

    public Glitch glitch;

    public Light[] playerLights;
    public Color[] lightColors;

    private void Awake()
    {
        for (int i = 0; i < prologueLines.Length; i++)
        {
            prologueLinesRect[i] = prologueLines[i].GetComponent<RectTransform>();
        }
        for (int i = 0; i < prologueLines.Length; i++)
        {
            prologueLinesCanvas[i] = prologueLines[i].GetComponent<CanvasGroup>();
        }
        for (int i = 0; i < prologueLineDups.Length; i++)
        {
            prologueLineDupsRect[i] = prologueLineDups[i].GetComponent<RectTransform>();
        }

        for (int i = 0; i < prologueLinesCanvas.Length; i++)
        {
            // Lines start invisible until RevealText fades them in.
            prologueLinesCanvas[i].alpha = 0f;
        }
    }

    public void ActivateStory()
    {
        gameObject.SetActive(true);

        // Connected players are packed into the first display slots while i keeps the connection
        // index. For example, if connections 0 and 2 are present, slot 1 shows player 2's
        // material, gun type 2 and lightColors[2].
        int titleScreenPlayerNumber = 0;
        for (int i = 0; i < players.Length; i++)
        {
            if (PlayerConnectionManager.instance.playerConnections[i] != null)
            {
                players[titleScreenPlayerNumber].materialIDName = PlayerMaterialManager.instance.materialIDNames[i];
                players[titleScreenPlayerNumber].SetModels(i);

                players[titleScreenPlayerNumber].creature.creatureGun.currentGunItem.gun.SetBlankGun((Gun.GunType)i);
                players[titleScreenPlayerNumber].creature.creatureGun.EquipGun(players[titleScreenPlayerNumber].creature.creatureGun.currentGunItem, true, true);

                Vector3 tempScale = players[titleScreenPlayerNumber].creature.creatureGun.currentGunModel.transform.localScale;
                // Taking absolute values forces a positive scale on the equipped gun model.
                tempScale.x = Mathf.Abs(tempScale.x);
                tempScale.y = Mathf.Abs(tempScale.y);
                tempScale.z = Mathf.Abs(tempScale.z);
                players[titleScreenPlayerNumber].creature.creatureGun.currentGunModel.transform.localScale = tempScale;
                if (i > 1)
                {
                    // Translate defaults to local space, so gun types above 1 shift down by 0.1
                    // along the model's own up axis.
                    players[titleScreenPlayerNumber].creature.creatureGun.currentGunModel.transform.Translate(new Vector3(0, -0.1f, 0));
                }

                playerLights[titleScreenPlayerNumber].color = lightColors[i];

                titleScreenPlayerNumber++;
            }
        }

        // Any display slot left without a connected player is hidden.
        for (int i = titleScreenPlayerNumber; i < players.Length; i++)
        {
            players[i].gameObject.SetActive(false);
        }

        StartCoroutine(SlideScanLines());

        glitch.StartCoroutine(glitch.BackgroundFlicker(backgroundCanvas));

        StartCoroutine(RevealText());
    }

    private IEnumerator RevealText()
    {
        yield return new WaitForSeconds(2f);

        int currentIndex = 0;
        while (currentIndex < prologueLines.Length)
        {
            storyTextIntroSound.PlayLoop(textSound);

            IEnumerator currentLine = FadeText(prologueLinesCanvas[currentIndex], 1f, 0.15f);
            StartCoroutine(currentLine);

            // Reveal each letter and create typewriter effect
            float typewriterLength = prologueLines[currentIndex].text.Length / 38f;
            IEnumerator currentTypewriter = Typewriter(prologueLines[currentIndex], typewriterLength);
            Coroutine typewriterRoutine = StartCoroutine(currentTypewriter);

            // Start glitching during typewriter
            glitchSpeed = 0.1f;
            IEnumerator currentGlithOut = GlitchOut(currentIndex);
            StartCoroutine(currentGlithOut);

            // Wait for typewriter
            yield return typewriterRoutine;

            glitchSpeed = 0.5f;

            storyTextIntroSound.StopLoop();

            // After done, show for 5 seconds
            yield return new WaitForSeconds(5f);

            // unless the last line, then just leave it
            if (currentIndex != prologueLines.Length - 1)
            {
                yield return StartCoroutine(FadeText(prologueLinesCanvas[currentIndex], 0f, 0.2f));
                StopCoroutine(currentGlithOut);
            }

            currentIndex++;
        }
    }

    // Fade whole thing
    private IEnumerator FadeText(CanvasGroup cGroup, float targetAlpha, float length)
    {
        // Lerping from the starting alpha lets the same routine fade in or out. The last line of
        // the method snaps to the target because the timer rarely lands on length exactly.
        float originalAlpha = cGroup.alpha;
        float timer = 0f;

        while (timer <= length)
        {
            cGroup.alpha = Mathf.Lerp(originalAlpha, targetAlpha, timer / length);
            timer += Time.deltaTime;
            yield return null;
        }
        cGroup.alpha = targetAlpha;
    }

    // Literally just make the text appear letter by letter
    private IEnumerator Typewriter(Text text, float length)
    {
        // Save message
        string fullMessage = text.text;

        float timer = 0f;
        // With 20 characters over 0.5 seconds, each letter takes 0.025 seconds, so at 0.1 seconds
        // 4 characters show. Because the timer never exceeds length inside the loop, the rounded
        // count never exceeds the message length.
        float timeBetweenLetters = length / fullMessage.Length;

        while (timer <= length)
        {
            // Get current character index
            int charactersRevealed = Mathf.RoundToInt(timer / timeBetweenLetters);

            // Set text to substring of message using current character index
            text.text = fullMessage.Substring(0, charactersRevealed);

            timer += Time.deltaTime;
            yield return null;
        }

        text.text = fullMessage;
    }

    private IEnumerator GlitchOut(int index)
    {
        while (true)
        {

            // Random.Range with int bounds returns 0 to 9, so each of the three effects has its
            // own 30 percent chance on every pass.
            if (Random.Range(0, 10) < 3)
            {
                glitch.StartCoroutine(glitch.AddMask(prologueMasks[index]));
            }

            if (Random.Range(0, 10) < 3)
            {
                glitch.StartCoroutine(glitch.ChangePosition(prologueLinesRect[index]));
            }
            if (Random.Range(0, 10) < 3)
            {
                // Ghost effect
                prologueLineDups[index].text = prologueLines[index].text;
                glitch.StartCoroutine(glitch.CreateDouble(prologueLineDups[index], prologueLineDupsRect[index]));
            }

            yield return new WaitForSeconds(glitchSpeed);
        }
    }

    private IEnumerator SlideScanLines()
    {
        while (true)
        {
            // The slider moves toward 1 at scanLineSpeed per second. Each frame it has a 10
            // percent chance of jumping to a random spot. MoveTowards lands exactly on 1, which
            // the check below wraps back to 0.
            scanLineSlider.value = Mathf.MoveTowards(scanLineSlider.value, 1f, Time.deltaTime * scanLineSpeed);
            if (Random.value < 0.1f)
            {
                scanLineSlider.value = Random.value;
            }
            if (scanLineSlider.value == 1f)
            {
                scanLineSlider.value = 0f;
            }

            yield return null;
        }
    }
}
