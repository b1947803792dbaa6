// Stand-in for the maker's toolkit (OHM.UnityToolkit.UI.UIIncrementableCounter): a number that counts up or down to its target.
using UnityEngine;

namespace OHM.UnityToolkit.UI
{
    public class UIIncrementableCounter : MonoBehaviour
    {
        /// <summary>
        /// Where the value is shown; the TextWrapper on this object when not set.
        /// </summary>
        [SerializeField] private TextWrapper label;
        [SerializeField] private float duration = 0.5f;

        private float shown;
        private int target;
        private float speed;

        /// <summary>
        /// The value shown now.
        /// </summary>
        public int Value => Mathf.RoundToInt(shown);

        /// <summary>
        /// Shows value at once.
        /// </summary>
        public void Init(int value)
        {
            shown = target = value;
            Show();
        }

        /// <summary>
        /// The shown value moves to a new target over the duration, frame by frame (callers may repeat the
        /// same target every frame).
        /// </summary>
        public void SetTargetValue(int value)
        {
            if (value != target)
            {
                target = value;
                speed = Mathf.Abs(target - shown) / duration;
            }
        }

        private void Update()
        {
            if (shown != target)
            {
                shown = Mathf.MoveTowards(shown, target, speed * Time.deltaTime);
                Show();
            }
        }

        private void Show()
        {
            if (label == null)
            {
                label = GetComponent<TextWrapper>();
            }

            if (label != null)
            {
                label.text = Value.ToString();
            }
        }
    }
}
