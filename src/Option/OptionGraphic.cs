using UnityEngine;
using UnityEngine.UI;

namespace Option {
    /// <summary>
    /// An effect that shows whether its option button is selected.
    /// </summary>
    public abstract class OptionGraphic : MonoBehaviour {
        public abstract void SetSelected(bool selected);
    }

    /// <summary>
    /// Shows the Normal or the Selected sprite on its Image.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class OptionSprite : OptionGraphic {
        [SerializeField] private Sprite normal;
        [SerializeField] private Sprite selected;
        private bool isSelected;

        public Sprite Normal {
            set {
                normal = value;
                apply();
            }
        }

        public Sprite Selected {
            set {
                selected = value;
                apply();
            }
        }

        public override void SetSelected(bool selected) {
            isSelected = selected;
            apply();
        }

        private void apply() {
            GetComponent<Image>().sprite = isSelected ? selected : normal;
        }
    };
};
