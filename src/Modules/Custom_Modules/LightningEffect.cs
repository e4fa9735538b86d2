/*
 * Plays lightning strikes one at a time, forever, once StartEffect has started the coroutine. Each
 * pass waits until no listed strike tween is playing, pauses for a random time within
 * timeBetwenStrikes, then plays one randomly chosen strike. The overlay plays at the same moment
 * and takes that strike's duration and ease curve, so both fade in step. StopEffect ends the loop
 * through the stored coroutine handle.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class LightningEffect : MonoBehaviour
{ 
    public Vector2 timeBetwenStrikes; //random mezi 2 hodnotami

    #region Lightnings   
    [Space]
    public DOTweenAnimation[] lightnings;
    [Space]
    public DOTweenAnimation lightOverlay;
    #endregion

    Coroutine myCoroutine;

    IEnumerator LigtningEffectCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            for (int i = 0; i < lightnings.Length; i++)
            {
                if(lightnings[i] != null && lightnings[i].tween != null)
                {
                    while (lightnings[i].tween.IsPlaying())
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }


            yield return new WaitForSeconds(UnityEngine.Random.Range(timeBetwenStrikes.x, timeBetwenStrikes.y));

            // The int overload of Random.Range excludes its upper bound, so with three strikes the
            // index is 0, 1 or 2.
            int random = UnityEngine.Random.Range(0, lightnings.Length);

            lightOverlay.duration = lightnings[random].duration;
            lightOverlay.easeCurve = lightnings[random].easeCurve;

            lightnings[random].DOPlay();

            lightOverlay.DOPlay();

            yield return new WaitForEndOfFrame();
        }
    }

    public void StartEffect()
    {
        myCoroutine = StartCoroutine(LigtningEffectCoroutine());
    }
    public void StopEffect()
    {
        StopCoroutine(myCoroutine);
    }
}
