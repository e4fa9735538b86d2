// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, without rotation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 position
        {
            // World position is the parents' positions added to localPosition, ignoring their
            // scale, unlike Unity, which also applies each parent's rotation and scale.
            get { return parentT == null ? localPos : parentT.position + localPos; }
            set { localPos = parentT == null ? value : value - parentT.position; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            attach(newParent);
            if (worldPositionStays)
                position = world;
            Engine.refresh(go);
        }

        internal void attach(Transform newParent)
        {
            if (parentT != null)
                parentT.children.Remove(this);
            else
                Engine.roots.Remove(go);
            parentT = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else
                Engine.roots.Add(go);
        }

        public void Translate(Vector3 translation)
        {
            localPos += translation;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 size;

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 anchoredPosition
        {
            // This reads localPosition's x and y, unlike Unity, where it is measured from the
            // anchors.
            get { return localPos; }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }
    }
}
