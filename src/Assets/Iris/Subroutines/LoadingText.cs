/*
 * Shows baseText followed by zero to three dots, adding one dot every dotInterval seconds and then
 * wrapping back to no dots.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Iris.Subroutines
{
    // "LOADING", "LOADING.", "LOADING..", "LOADING..." while animate is on
    public class LoadingText : MonoBehaviour
    {
        public Text loadingText;
        public bool animate = true;
        public string baseText = "LOADING";
        public float dotInterval = 0.4f;

        private float timer;

        private void Update()
        {
            if (!animate)
            {
                return;
            }

            timer += Time.deltaTime;
            // Whole intervals elapsed, modulo 4, set the dot count; with dotInterval 0.4, a timer
            // of 1.0 gives 2 dots. While animate is off the timer stops and the label keeps its
            // last text.
            loadingText.text = baseText + new string('.', (int)(timer / dotInterval) % 4);
        }
    }
}
