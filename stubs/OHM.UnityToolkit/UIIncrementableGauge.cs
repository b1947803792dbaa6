// Stand-in for the maker's toolkit (OHM.UnityToolkit.UI.UIIncrementableGauge): a fill that moves to its target ratio.
using UnityEngine;
using UnityEngine.UI;

namespace OHM.UnityToolkit.UI
{
    public class UIIncrementableGauge : MonoBehaviour
    {
        /// <summary>
        /// Shows the value as its fillAmount, when set.
        /// </summary>
        [SerializeField] private Image fill;

        private float target;
        private float speed;

        /// <summary>
        /// The ratio shown now.
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// The shown ratio moves to value (clamped to 0..1) over duration seconds; at once for 0.
        /// </summary>
        public void SetTargetValue(float value, float duration)
        {
            value = Mathf.Clamp01(value);
            if (duration <= 0f)
            {
                target = Value = value;
                Show();
            }
            else if (value != target)
            {
                target = value;
                speed = Mathf.Abs(target - Value) / duration;
            }
        }

        private void Update()
        {
            if (Value != target)
            {
                Value = Mathf.MoveTowards(Value, target, speed * Time.deltaTime);
                Show();
            }
        }

        private void Show()
        {
            if (fill != null)
            {
                fill.fillAmount = Value;
            }
        }
    }
}
