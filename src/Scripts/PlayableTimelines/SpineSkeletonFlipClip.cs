/*
 * A Timeline clip asset that builds a SpineSkeletonFlipBehaviour playable from its serialized
 * template, which holds that clip's flipX and flipY settings. It reports no extra clip
 * capabilities.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class SpineSkeletonFlipClip : PlayableAsset,ITimelineClipAsset
{
    public SpineSkeletonFlipBehaviour template = new SpineSkeletonFlipBehaviour();
    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    // Factory method that generates a playable based on this asset
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<SpineSkeletonFlipBehaviour>.Create(graph, template);
    }
}
