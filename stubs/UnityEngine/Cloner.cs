// Stand-in for Unity's Instantiate and its serialized-field handling (Unity engine, not available here): cloning a hierarchy with its components (references inside it point to the copies), and filling null [SerializeField]/public object fields with child objects since no scene or prefab data exists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialized
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		static bool EngineBookkeeping(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		// Unity's own types (UnityEngine.*, TMPro): their native state is copied whole.
		internal static bool IsEngineType(Type t)
		{
			string ns = t.Namespace;
			return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro");
		}

		// Fields Unity keeps for a script: public or [SerializeField], not static/readonly/[NonSerialized].
		// Engine types keep all their state, as Unity's native parts do.
		internal static FieldInfo[] Of(Type type)
		{
			FieldInfo[] r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type b = type; b != null && b != typeof(object) && !EngineBookkeeping(b); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!IsEngineType(b) && (f.IsInitOnly || !IsUserField(f))) continue;
					l.Add(f);
				}
			r = l.ToArray();
			s_Fields[type] = r;
			return r;
		}

		internal static bool IsUserField(FieldInfo f) { return f.IsPublic || f.IsDefined(typeof(SerializeField), false); }
	}

	internal static class Cloner
	{
		const int MaxDepth = 10;

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = CloneAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyObjects(srcGo, null, map);
			root.name = srcGo.name + "(Clone)";
			root.m_InstanceRoot = true;
			foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
				if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);

			Transform rt = root.transform, st = srcGo.transform;
			if (parent != null)
			{
				rt.SetParent(parent, false);
				if (worldPositionStays) { rt.position = st.position; rt.rotation = st.rotation; }
			}
			root.m_ActiveSelf = srcGo.m_ActiveSelf;
			if (root.activeInHierarchy) Engine.Activate(root);
			return map[original];
		}

		// Objects and components of the hierarchy, made without lifecycle calls; the root stays inactive until filled.
		static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.m_ActiveSelf = parent == null ? false : src.m_ActiveSelf;
			if (parent != null) go.transform.SetParent(parent, false);
			map[src] = go;
			map[src.transform] = go.transform;
			CopyTransform((RectTransform)src.transform, (RectTransform)go.transform);
			for (int i = 1; i < src.m_Components.Count; i++)
			{
				Component c = src.m_Components[i];
				Component copy = Engine.Create(go, c.GetType());
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children)
				CopyObjects(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyTransform(RectTransform s, RectTransform d)
		{
			d.anchorMin = s.anchorMin;
			d.anchorMax = s.anchorMax;
			d.pivot = s.pivot;
			d.sizeDelta = s.sizeDelta;
			d.anchoredPosition3D = s.anchoredPosition3D;
			d.localRotation = s.localRotation;
			d.localScale = s.localScale;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialized.Of(src.GetType()))
			{
				object v = f.GetValue(src);
				object current = f.GetValue(dst);
				object copy = CopyValue(v, current, map, 0);
				if (!ReferenceEquals(copy, current) || f.FieldType.IsValueType) f.SetValue(dst, copy);
			}
		}

		// Unity's serialization copy: object references are remapped into the clone, lists/arrays and [Serializable] classes are copied,
		// anything Unity does not serialize (delegates, dictionaries, events' runtime listeners) keeps the copy's own value.
		static object CopyValue(object v, object current, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object uo)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (depth >= MaxDepth) return current;
			if (t.IsValueType)
			{
				if (Serialized.IsEngineType(t)) return v;
				object box = v;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsPrimitive) f.SetValue(box, CopyValue(f.GetValue(v), f.GetValue(v), map, depth + 1));
				return box;
			}
			if (v is Array arr)
			{
				Array a = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) a.SetValue(CopyValue(arr.GetValue(i), null, map, depth + 1), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, null, map, depth + 1));
				return l;
			}
			if (v is Delegate || v is Events.UnityEventBase) return current;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return current;
			if (!t.IsDefined(typeof(SerializableAttribute), false) && !Serialized.IsEngineType(t)) return current;
			object o = current != null && current.GetType() == t ? current : NewInstance(t);
			foreach (FieldInfo f in Serialized.Of(t))
				f.SetValue(o, CopyValue(f.GetValue(v), f.GetValue(o), map, depth + 1));
			return o;
		}

		static object NewInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Non-GameObject assets (Sprite, Material, ScriptableObject…): a field-by-field copy with its own identity.
		static Object CloneAsset(Object original)
		{
			Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.NewInstanceID();
			return copy;
		}
	}

	// No scene or prefab data exists, so a new component gets what Unity's loading of empty data gives: serialized strings, lists,
	// arrays and [Serializable] objects are empty rather than null, and a null field of a GameObject/Component type gets a child object holding it
	// (not one of a type already on the path to the root, or to the root of the prefab instance it is in, so no cycles).
	internal static class AutoFill
	{
		internal static void Fill(Component c)
		{
			GameObject go = c.gameObject;
			foreach (FieldInfo f in Serialized.Of(c.GetType()))
			{
				if (!Serialized.IsUserField(f)) continue;
				Type ft = f.FieldType;
				if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))
				{
					if (f.GetValue(c) == null) f.SetValue(c, Empty(ft, new HashSet<Type>()));
					continue;
				}
				if (ft.IsAbstract || ft.IsInterface || ft.ContainsGenericParameters) continue;
				if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) continue;
				if (Object.IsAlive(f.GetValue(c) as Object)) continue;
				bool plain = ft == typeof(GameObject) || typeof(Transform).IsAssignableFrom(ft);
				if (!plain && OnPathToRoot(go, ft)) continue;
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(go.transform, false);
				object value;
				if (ft == typeof(GameObject)) value = child;
				else if (plain) value = child.transform;
				else value = child.AddComponent(ft);
				if (Object.IsAlive(c)) f.SetValue(c, value);
			}
		}

		// The empty value Unity deserializes for a field type; null for what it does not serialize (or a type already being made).
		static object Empty(Type t, HashSet<Type> path)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return null;
			if (typeof(Object).IsAssignableFrom(t) || !t.IsDefined(typeof(SerializableAttribute), false)) return null;
			if (t.Namespace != null && t.Namespace.StartsWith("System") || !path.Add(t) || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			object o = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Serialized.Of(t))
				if (!f.FieldType.IsValueType && f.GetValue(o) == null) f.SetValue(o, Empty(f.FieldType, path));
			path.Remove(t);
			return o;
		}

		// A prefab's data refers only within the prefab: the path ends at the root of the prefab instance.
		static bool OnPathToRoot(GameObject go, Type type)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.m_Components)
					if (c.GetType() == type) return true;
				if (t.gameObject.m_InstanceRoot) break;
			}
			return false;
		}
	}
}
