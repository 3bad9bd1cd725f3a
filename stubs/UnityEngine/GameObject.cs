// Stand-in for UnityEngine.GameObject (Unity engine, not available here): a named node holding components (always a RectTransform first), active state and scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Asset;
		internal bool m_InstanceRoot;	// the root of a copy made by Instantiate (a prefab instance)
		internal Scene m_Scene;
		string m_Tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			Engine.Register(this);
		}

		public Transform transform { get { return m_Components.Count > 0 ? (Transform)m_Components[0] : null; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored and compared here, whereas Unity reports an error for a tag that is
		/// not defined in its tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = transform.parent;
				return p == null ? !m_Asset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was && !now) Engine.Deactivate(this);
			else if (!was && now) Engine.Activate(this);
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType, true); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in m_Components)
				if (c is T t) l.Add(t);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject go in Engine.Subtree(this, includeInactive))
			{
				Component c = go.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			foreach (GameObject go in Engine.Subtree(this, includeInactive))
				foreach (Component c in go.m_Components)
					if (c is T t) l.Add(t);
			return l.ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> l = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.m_Components)
						if (c is T x) l.Add(x);
			return l.ToArray();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) { return Array.FindAll(FindObjectsOfType<GameObject>(), go => go.m_Tag == tag); }
	}
}
