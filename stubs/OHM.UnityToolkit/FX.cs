// Stand-in for the maker's toolkit (OHM.UnityToolkit.FX): a one-shot effect played from a template.
using System.Collections;
using UnityEngine;

namespace OHM.UnityToolkit
{
    public class FX : MonoBehaviour
    {
        public AudioSource soundFx;
        [SerializeField] private float lifetime = 2f;

        public static void TryPlayInstance(FX fx, Transform spawnerObj, Transform otherParent)
        {
            if (fx != null)
            {
                fx.PlayInstance(spawnerObj, otherParent);
            }
        }

        /// <summary>
        /// A copy under otherParent at spawnerObj's position (when given), active, playing its sound;
        /// it destroys itself after its lifetime.
        /// </summary>
        public FX PlayInstance(Transform spawnerObj, Transform otherParent)
        {
            FX instance = Instantiate(this);
            instance.transform.SetParent(otherParent, false);
            if (spawnerObj != null)
            {
                instance.transform.position = spawnerObj.position;
            }

            instance.gameObject.SetActive(true);
            if (instance.soundFx != null && AudioManager.SFXEnabled)
            {
                instance.soundFx.Play();
            }

            instance.StartCoroutine(instance.RemoveAfterLifetime());
            return instance;
        }

        private IEnumerator RemoveAfterLifetime()
        {
            yield return new WaitForSeconds(lifetime);
            Destroy(gameObject);
        }
    }
}
