/*
 * A foreground piece tagged with a container type; middle pieces may switch on one random child
 * under subDecors when they wake.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Foreground : Movable {

	public ForegroundContainer.ForegroundType type;

	public Transform subDecors;

	public bool markedToDestroy;
	public override void resetToDefaultState(AbstractContainer container) {
			
	}

	protected override void Awake() {

		base.Awake();
		
		if (spriteRenderer == null) {
			spriteRenderer.Add(t.GetChild(0).GetComponent<SpriteRenderer>());
		}

		if (type == ForegroundContainer.ForegroundType.MIDDLE) {
			
			selectSubDecor();
		}
	}


	private void selectSubDecor() {

		// Integer Range(0, 100) yields 0 to 99, so only values 76 to 99 pass, which is 24 chances
		// in 100.
		if (Random.Range(0, 100) > 75) {

			subDecors.GetChild(Random.Range(0, subDecors.childCount)).gameObject.SetActive(true);
		}
	}

	public override void enableColliders()
	{
	}
}
