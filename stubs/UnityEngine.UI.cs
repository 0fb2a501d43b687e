// Stand-in for Unity's UI package (UnityEngine.UI): the members this project calls. Nothing is drawn;
// a cross-fade sets its end alpha at once.
using UnityEngine;

namespace UnityEngine.UI {
    public class CanvasRenderer {
        public float alpha = 1f;

        public void SetAlpha(float value) {
            alpha = value;
        }
    }

    public class Graphic : MonoBehaviour {
        public Color color = new Color(1, 1, 1);
        public CanvasRenderer canvasRenderer = new CanvasRenderer();

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class Image : Graphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Button : MonoBehaviour {
    }

    public class Slider : MonoBehaviour {
        public float value;
    }
}
