using UnityEngine;
using UnityEngine.Playables;

// A behaviour that is attached to a playable
[System.Serializable]
public class SpineSkeletonFlipBehaviour : PlayableBehaviour
{
	/// <summary>
	/// Both flags default to false; each clip's template supplies its own values.
	/// </summary>
	public bool flipX = false;
	public bool flipY = false;
}
