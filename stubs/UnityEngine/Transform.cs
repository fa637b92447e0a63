// Stand-in for the Unity engine, not Unity: transforms, without rotation, as far as the game calls them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parent_;
        private List<Transform> children_ = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parent_; } set { SetParent(value); } }
        public int childCount { get { return children_.Count; } }
        public Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.lossyScale, localPosition); }
            set { localPosition = parent_ == null ? value : Vector3.Scale(value - parent_.position, Vector3.Inverse(parent_.lossyScale)); }
        }

        public Transform GetChild(int index)
        {
            return children_[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            if (parent_ != null)
            {
                parent_.children_.Remove(this);
            }
            parent_ = newParent;
            if (parent_ != null)
            {
                parent_.children_.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
            }
        }

        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }

        // Walks a copy of the children, so that they may be destroyed or moved meanwhile
        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children_).GetEnumerator();
        }

        internal void MoveTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localScale = localScale;
            other.children_ = children_;
            foreach (Transform child in children_)
            {
                child.parent_ = other;
            }
            if (parent_ != null)
            {
                parent_.children_[parent_.children_.IndexOf(this)] = other;
                other.parent_ = parent_;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
