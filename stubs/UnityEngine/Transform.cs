// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine), written from the game's calls.
// World position = parent's position + localPosition; rotation and scale are kept, not applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Quaternion localRotation { get; set; } = Quaternion.identity;
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Transform parent { get { return parentT; } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public Transform GetChild(int index) { return children[index]; }

        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }

        // The game always passes worldPositionStays false: the local position is kept.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored, so the local position is always kept; Unity, given
            // true, adjusts the local position so the world position stays the same.
            SetParentRaw(p);
            Engine.Refresh(gameObject, true);
        }

        internal void SetParentRaw(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }
}
