// Stand-in for Unity's Playables and Timeline (UnityEngine.Playables, UnityEngine.Timeline):
// a clip asset creates a playable whose behaviour is a copy of its template.
using System;

namespace UnityEngine.Playables
{
    public interface IPlayableBehaviour
    {
    }

    [Serializable]
    public class PlayableBehaviour : IPlayableBehaviour
    {
    }

    public struct PlayableGraph
    {
        public static PlayableGraph Create()
        {
            return new PlayableGraph();
        }
    }

    public struct Playable
    {
        internal object behaviour;
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private T behaviour;

        /// <summary>
        /// The graph holds nothing and inputCount is ignored, unlike Unity, where Create adds the
        /// playable to that graph with that many inputs.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return new ScriptPlayable<T> { behaviour = template == null ? new T() : Cloner.copyOf(template) };
        }

        public T GetBehaviour()
        {
            return behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable { behaviour = playable.behaviour };
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            return new ScriptPlayable<T> { behaviour = (T)playable.behaviour };
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }
}
