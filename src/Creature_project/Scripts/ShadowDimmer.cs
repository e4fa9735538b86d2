using UnityEngine;


public class ShadowDimmer : MonoBehaviour
{
    
    public int maxAlpha = 255; //this is the max alpha used to calculate the dimming.
    public int minAlpha;

    [Space]
    public Transform shadowTracker;
    [Space]
    public SpriteRenderer[] shadows;
    [Space]
	public float shadowRange = 5;
	public float shadowThreshold = .35f;


    void Update()
    {
        for (int i = 0; i < shadows.Length; i++)
        {
            // Shadows at or above the tracker keep their current color.
            if (shadows[i].transform.position.y < shadowTracker.position.y) //If the shadow is below the dimmer
            {
                float dist = Vector2.Distance(shadows[i].transform.position, shadowTracker.position); //Distance away
                if (dist >= shadowThreshold) //if its equal or further away from the dimmer point, than the threshold, then start dimming
                {
                    // Example: maxAlpha 255, range 5, threshold 0.35, dist 1 gives 51 × 3.65 =
                    // 186.15, an alpha of about 0.73. It reaches zero at dist 4.65.
                    float dimmedAlpha = ((maxAlpha / shadowRange) * (shadowRange - dist - shadowThreshold)); //Calculates the dimming.
                    shadows[i].color = new Color(1, 1, 1, dimmedAlpha / 255);
                }
                else //if its closer than the threshold, set it to full alpha.
                {
                    shadows[i].color = new Color(1, 1, 1, 1);
                }
            }
        }
    }
}
