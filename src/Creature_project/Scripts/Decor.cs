/*
 * A decor piece that spans from a start sprite to an end sprite, with an optional extra renderer
 * that can show a randomly chosen sprite; its horizontal bounds come from those two sprites rather
 * than from the shared combined size.
 */
using System;
using UnityEngine;

public class Decor : Movable {
    public SpriteRenderer startSprite;
    public SpriteRenderer endSprite;
    [Space]
    [Header("Randomized sprite")]
    public SpriteRenderer randomSprite;

    [Space]
    public Sprite[] spritesToChooseFrom;
	

	
    protected override void Awake() {

        base.Awake();

        // After this step, slot 0 of the shared renderer list is startSprite in both branches, so
        // setNewSprite acts on it.
        if (spriteRenderer.Count == 0) {
            spriteRenderer.Add(startSprite);
        }
        else {
            spriteRenderer[0] = startSprite;
        }

			
        // Randomizes only when Awake runs on a frame whose count is a multiple of 120.
        if (Time.frameCount % 120 == 0) {

            randomizeDecor();

        }
    }


    public override void resetToDefaultState(AbstractContainer container) {
			
    }
    
    
    public void randomizeDecor()
    {
        if (randomSprite == null)
            return;
        
        var randomVal = UnityEngine.Random.Range(0,spritesToChooseFrom.Length);
        
        randomSprite.sprite = spritesToChooseFrom[randomVal];
    }

    public Vector3 getStartSpriteWorldSize() {

        return startSprite.sprite.bounds.size;
    }

    public Vector3 getEndSpriteWorldSize() {

        return endSprite.sprite.bounds.size;
    }

        

    public override float getRightBoundPosition() {

        return endSprite.transform.position.x + getEndSpriteWorldSize().x / 2;
    }

    public override float getLeftBoundPosition() {

        return startSprite.transform.position.x - getStartSpriteWorldSize().x / 2;
    }
    public override void enableColliders()
    {
    }
}
