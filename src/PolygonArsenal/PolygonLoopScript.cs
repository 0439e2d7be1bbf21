/*
 * Spawns chosenEffect where this object stands, keeps it for loopTimeLimit seconds, destroys it
 * and starts again, for as long as this component runs.
 */
namespace PolygonArsenal
{
    using System.Collections;
    using UnityEngine;

    public class PolygonLoopScript : MonoBehaviour
    {
        public GameObject chosenEffect;

        public float loopTimeLimit = 2.0f;

        private void Start()
        {
            this.PlayEffect();
        }

        public void PlayEffect()
        {
            // The coroutine is started by its name, so it can also be stopped by that name.
            this.StartCoroutine("EffectLoop");
        }

        private IEnumerator EffectLoop()
        {
            GameObject effectPlayer = Instantiate(this.chosenEffect);
            // The position is copied once, so the effect stays put if this object later moves.
            effectPlayer.transform.position = this.transform.position;
            yield return new WaitForSeconds(this.loopTimeLimit);

            Destroy(effectPlayer);

            this.PlayEffect();

            yield break;
        }
    }
}
