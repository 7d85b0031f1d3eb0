// Stand-in for Unity's UnityEngine.Object, GameObject, Component and Transform: they hold what is set
// on them and draw nothing. GameObject.Live is the registry of live objects that the Player reads.
using System;
using System.Collections.Generic;

namespace UnityEngine {
   public class Object {
      public string name = "";

      /// <summary>
      /// Unlike Unity, which destroys after the frame's updates, a GameObject goes at once and a
      /// Component passed here stays attached.
      /// </summary>
      public static void Destroy(Object obj) {
         if(obj is GameObject go) {
            go.destroy();
         }
      }

      /// <summary>
      /// Unlike Unity, which copies a component's whole GameObject, a Component original is copied
      /// alone, still on the old GameObject.
      /// </summary>
      public static T Instantiate<T>(T original) where T : Object {
         return (T)original.cloneObject();
      }

      internal virtual Object cloneObject() {
         return (Object)MemberwiseClone();
      }
   }

   public class GameObject : Object {
      /// <summary>The live GameObjects in creation order (the Player reads it to show the screen).</summary>
      public static readonly List<GameObject> Live = new List<GameObject>();

      private readonly List<Component> components_ = new List<Component>();
      private bool active_ = true;
      public int layer;
      public Transform transform { get; private set; }

      public GameObject(string name, params Type[] components) {
         this.name = name;
         transform = new Transform();
         attach(transform);
         foreach(Type t in components) {
            attach((Component)Activator.CreateInstance(t));
         }
         Live.Add(this);
      }

      private void attach(Component c) {
         c.gameObject = this;
         components_.Add(c);
      }

      public T GetComponent<T>() where T : class {
         foreach(Component c in components_) {
            if(c is T t) {
               return t;
            }
         }
         return null;
      }

      public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class {
         List<T> found = new List<T>();
         collect(found, includeInactive);
         return found.ToArray();
      }

      private void collect<T>(List<T> found, bool includeInactive) where T : class {
         if(!includeInactive && !active_) {
            return;
         }
         foreach(Component c in components_) {
            if(c is T t) {
               found.Add(t);
            }
         }
         foreach(Transform child in transform.children_) {
            child.gameObject.collect(found, includeInactive);
         }
      }

      public void SetActive(bool value) {
         active_ = value;
      }

      /// <summary>Active itself and through every parent, as Unity's activeInHierarchy.</summary>
      public bool activeInHierarchy {
         get { return active_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
      }

      internal void destroy() {
         foreach(Transform child in transform.children_.ToArray()) {
            child.gameObject.destroy();
         }
         transform.parent = null;
         Live.Remove(this);
      }

      /// <summary>A copy with copies of its components (meshes stay shared until read through MeshFilter.mesh).</summary>
      internal override Object cloneObject() {
         // Unlike Unity, the copy keeps the name without (Clone), fields that point into the
         // copied hierarchy still point at the originals, and no Awake runs.
         GameObject copy = new GameObject(name);
         copy.layer = layer;
         copy.active_ = active_;
         Vector3 localPos = transform.localPosition, localScale = transform.localScale;
         foreach(Component c in components_) {
            if(c is Transform) {
               continue;
            }
            copy.attach(c.copy());
         }
         copy.transform.localPosition = localPos;
         copy.transform.localScale = localScale;
         foreach(Transform child in transform.children_.ToArray()) {
            GameObject childCopy = (GameObject)child.gameObject.cloneObject();
            childCopy.transform.parent = copy.transform;
         }
         return copy;
      }
   }

   public class Component : Object {
      public GameObject gameObject { get; internal set; }
      public Transform transform { get { return gameObject.transform; } }

      internal virtual Component copy() {
         return (Component)MemberwiseClone();
      }
   }

   public class Transform : Component {
      internal readonly List<Transform> children_ = new List<Transform>();
      private Transform parent_;
      public Vector3 localPosition;
      public Vector3 localScale = new Vector3(1f, 1f, 1f);

      public Transform parent {
         get { return parent_; }
         // Unity's parent setter keeps the world position; this one keeps localPosition, so the
         // world position follows the new parent.
         set {
            if(parent_ != null) {
               parent_.children_.Remove(this);
            }
            parent_ = value;
            if(value != null) {
               value.children_.Add(this);
            }
         }
      }

      public int childCount { get { return children_.Count; } }

      /// <summary>The world position: the parents' positions and scales applied to localPosition.</summary>
      public Vector3 position {
         get {
            if(parent_ == null) {
               return localPosition;
            }
            Vector3 s = parent_.lossyScale;
            return parent_.position + new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
         }
         set {
            if(parent_ == null) {
               localPosition = value;
               return;
            }
            Vector3 s = parent_.lossyScale;
            Vector3 d = value - parent_.position;
            localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
         }
      }

      public Vector3 lossyScale {
         get {
            if(parent_ == null) {
               return localScale;
            }
            Vector3 s = parent_.lossyScale;
            return new Vector3(localScale.x * s.x, localScale.y * s.y, localScale.z * s.z);
         }
      }
   }
}
