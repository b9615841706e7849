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
        private int dots;

        private void Update()
        {
            if (!animate)
            {
                return;
            }

            timer += Time.deltaTime;
            if (timer >= dotInterval)
            {
                timer = 0;
                dots = (dots + 1) % 4;
                loadingText.text = baseText + new string('.', dots);
            }
        }
    }
}
