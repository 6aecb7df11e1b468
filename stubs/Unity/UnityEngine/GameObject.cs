// Stand-in for Unity's GameObject (UnityEngine); not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A node of the scene: a transform (always a RectTransform here), components and an active flag. Sends Awake,
    /// OnEnable, OnDisable and OnDestroy to its components as Unity does.
    /// </summary>
    public sealed class GameObject : Object
    {
        /// <summary>Components of all live GameObjects, in the order they were attached (StandInHost's Update order).</summary>
        internal static readonly List<Component> liveComponents = new List<Component>();

        private readonly List<Component> components = new List<Component>();
        private readonly Transform ownTransform;
        private bool activeSelfState = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Attach(ownTransform = new RectTransform());
        }

        /// <summary>Clones source and its children (unparented, no message sent yet), recording each pair in map.</summary>
        internal GameObject(GameObject source, Dictionary<Object, Object> map)
        {
            name = source.name;
            activeSelfState = source.activeSelfState;
            map[source] = this;
            foreach (Component original in source.components)
            {
                var copy = (Component)original.ShallowCopy();
                copy.awoken = copy.live = copy.started = false;
                Attach(copy);
                map[original] = copy;
            }
            ownTransform = (Transform)components[0];
            ownTransform.ClearHierarchy();
            foreach (Transform child in source.ownTransform.children)
            {
                new GameObject(child.gameObject, map).ownTransform.Attach(ownTransform, false);
            }
        }

        public Transform transform => ownTransform;

        public bool activeInHierarchy => !destroyed && activeSelfState && (ownTransform.parent is null || ownTransform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfState != value)
            {
                activeSelfState = value;
                RefreshTree();
            }
        }

        /// <summary>Creates and attaches a T (even with a private constructor); Awake then OnEnable if active.</summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Refresh(component);
            return component;
        }

        /// <summary>The first component that is a T (T may be an interface), or null.</summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Components that are a T here and in the descendants, depth first (active ones unless includeInactive).</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Tree().Where(node => includeInactive || node.activeInHierarchy).SelectMany(node => node.components.OfType<T>()).ToArray();
        }

        private void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            liveComponents.Add(component);
        }

        /// <summary>This GameObject and its descendants, depth first.</summary>
        private List<GameObject> Tree()
        {
            var tree = new List<GameObject> { this };
            for (int i = 0; i < tree.Count; i++)
            {
                tree.InsertRange(i + 1, tree[i].ownTransform.children.Select(child => child.gameObject));
            }
            return tree;
        }

        internal void RefreshTree()
        {
            foreach (GameObject node in Tree())
            {
                foreach (Component component in node.components.ToArray())
                {
                    node.Refresh(component);
                }
            }
        }

        /// <summary>Awake the first time the component is active in the hierarchy; OnEnable/OnDisable when that changes.</summary>
        internal void Refresh(Component component)
        {
            if (dying || destroyed || component.dying || component.destroyed || !ReferenceEquals(component.owner, this))
            {
                return;
            }
            if (activeInHierarchy && !component.awoken)
            {
                component.awoken = true;
                Messages.Send(component, "Awake");
            }
            bool shouldBeLive = activeInHierarchy && !dying && !component.dying && !component.destroyed;
            if (shouldBeLive != component.live)
            {
                component.live = shouldBeLive;
                Messages.Send(component, shouldBeLive ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>OnDisable, then OnDestroy, to this GameObject and its descendants; then detaches it.</summary>
        internal void DestroyTree()
        {
            if (dying || destroyed)
            {
                return;
            }
            List<GameObject> tree = Tree();
            tree.ForEach(node => node.dying = true);
            List<Component> all = tree.SelectMany(node => node.components).ToList();
            foreach (Component component in all.Where(component => component.live).ToList())
            {
                component.live = false;
                Messages.Send(component, "OnDisable");
            }
            foreach (Component component in all.Where(component => component.awoken))
            {
                Messages.Send(component, "OnDestroy");
            }
            foreach (Component component in tree.SelectMany(node => node.components))
            {
                component.destroyed = true;
                liveComponents.Remove(component);
            }
            tree.ForEach(node => node.destroyed = true);
            ownTransform.Attach(null, false);
        }

        /// <summary>OnDisable, then OnDestroy, to one component, which is then removed.</summary>
        internal void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (dying || component.dying)
            {
                return;
            }
            component.dying = true;
            if (component.live)
            {
                component.live = false;
                Messages.Send(component, "OnDisable");
            }
            if (component.awoken)
            {
                Messages.Send(component, "OnDestroy");
            }
            component.destroyed = true;
            components.Remove(component);
            liveComponents.Remove(component);
        }
    }
}
