// Stand-in for Unity's UI package (UnityEngine.UI) and UnityEngine.Events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        /// <summary>
        /// Nothing reads this field here, unlike Unity, where a Button that is not interactable
        /// ignores clicks and does not invoke onClick.
        /// </summary>
        public bool interactable = true;
        public Image image;

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Runtime listeners only; they are not copied by Instantiate.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts import this namespace; they load no scene.
    public static class SceneManager
    {
    }
}
