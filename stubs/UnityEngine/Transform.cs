// Stand-in for the engine's Transform: the parent/child hierarchy with local position, rotation and scale
// (rotation is kept but not applied to positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
            set { localPosition = m_parent == null ? value : Vector3.Scale(value - m_parent.position, Inverse(m_parent.lossyScale)); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        private static Vector3 Inverse(Vector3 v)
        {
            return new Vector3(v.x == 0 ? 0 : 1 / v.x, v.y == 0 ? 0 : 1 / v.y, v.z == 0 ? 0 : 1 / v.z);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent) return;
            GameObject go = gameObject;
            List<GameObject> subtree = go.Subtree();
            bool[] before = subtree.ConvertAll(g => g.activeInHierarchy).ToArray();
            Vector3 world = position;
            if (m_parent != null) m_parent.children.Remove(this);
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                if (newParent.gameObject.isInScene && !go.isInScene)
                {
                    // This early return skips restoring the world position even when
                    // worldPositionStays is true, while Unity keeps the world position whenever
                    // that flag is set.
                    go.EnterScene();
                    return;
                }
            }
            if (worldPositionStays) position = world;
            if (go.isInScene) Engine.ActiveChanged(subtree, before);
        }

        public void SetAsLastSibling()
        {
            if (m_parent == null) return;
            m_parent.children.Remove(this);
            m_parent.children.Add(this);
        }

        public int GetSiblingIndex()
        {
            // A root always reports 0 here, while Unity gives a root its index among the scene's
            // root objects.
            return m_parent == null ? 0 : m_parent.children.IndexOf(this);
        }

        /// <summary>Finds a descendant by a name or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (t == parent) return true;
            }
            return false;
        }

        internal string GetPath()
        {
            return m_parent == null ? name : m_parent.GetPath() + "/" + name;
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotation = other.localRotation;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }
}
