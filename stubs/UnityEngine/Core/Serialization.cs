// Stand-in for Unity's serialization rules: which fields are serialized, their non-null defaults after
// AddComponent, and Instantiate's deep copy with references inside the clone pointed at the cloned objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";
		static bool IsOdin(Type t) { for (; t != null; t = t.BaseType) if (t.Name == "SerializedMonoBehaviour") return true; return false; }

		/// <summary>The fields Unity would serialize for this object, base classes included.</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			bool odin = IsOdin(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
					// Backing fields the compiler generates, whose names hold "<", are skipped
					// here even under [field: SerializeField], which Unity serializes.
					if (IsEngineType(t) || (!f.Name.Contains("<") && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
						if (IsEngineType(t) || odin || Serializable(f.FieldType)) yield return f;
				}
		}

		static bool Serializable(Type t)
		{
			// Delegates count as serializable here, so Instantiate copies delegate fields with
			// their targets remapped; Unity does not serialize delegates, so its clones don't get
			// them.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
			return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>Unity never leaves a serialized string, array, list or serializable class null.</summary>
		internal static void InitFields(object o, int depth = 0)
		{
			// Nested serializable classes stop being filled after depth 5 here; Unity's
			// serialization depth limit is 10.
			if (depth > 5) return;
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				if (IsEngineType(f.DeclaringType) || f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>))) v = Activator.CreateInstance(t);
				else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null
					&& (t.IsDefined(typeof(SerializableAttribute), false) || IsEngineType(t)))
				{
					v = Activator.CreateInstance(t);
					InitFields(v, depth + 1);
				}
				if (v != null) f.SetValue(o, v);
			}
		}

		/// <summary>Copies a value for a clone: data deeply, outside objects by reference, inside objects remapped.</summary>
		internal static object Copy(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			Type t = value.GetType();
			if (value is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
			if (t.IsPrimitive || t.IsEnum || value is string || value is Type || value is MemberInfo) return value;
			if (value is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
				{
					object target = part.Target != null && map.TryGetValue(part.Target, out object mt) ? mt : part.Target;
					result = Delegate.Combine(result, target == part.Target ? part : Delegate.CreateDelegate(d.GetType(), target, part.Method));
				}
				return result;
			}
			if (map.TryGetValue(value, out object seen)) return seen;
			if (t.IsValueType && !t.GetFields(Fields).Any(f => !f.FieldType.IsValueType)) return value;
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				map[value] = copy;
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object item in list) copy.Add(Copy(item, map));
				return copy;
			}
			if (value is IDictionary dict && t.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (DictionaryEntry e in dict) copy[Copy(e.Key, map)] = Copy(e.Value, map);
				return copy;
			}
			if (!(t.IsValueType || IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false))) return value;
			object clone = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) map[value] = clone;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Fields))
					if (!f.IsLiteral && !(f.IsInitOnly && t.IsValueType)) f.SetValue(clone, Copy(f.GetValue(value), map));
			return clone;
		}
	}

	internal static class Cloner
	{
		public static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3, Quaternion)? placement)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CloneAsset(original);
			Engine.Suspend();
			GameObject copy = null;
			var map = new Dictionary<object, object>();
			try
			{
				copy = CloneTree(source, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
				copy.name = source.name + "(Clone)";
				Transform t = copy.transform;
				if (parent != null) t.SetParent(parent, worldSpace);
				if (placement.HasValue) { t.position = placement.Value.Item1; t.rotation = placement.Value.Item2; }
			}
			finally { Engine.Resume(copy); }
			return original is GameObject ? copy : (Object)map[original];
		}

		/// <summary>
		/// Assets that are neither GameObjects nor components are copied field by field, shallowly
		/// and including non-serialized fields, so arrays, lists and nested objects stay shared
		/// with the original; Unity's clone gets its own copy of the serialized data.
		/// </summary>
		static Object CloneAsset(Object original)
		{
			Object o = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			for (Type bt = o.GetType(); bt != typeof(Object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(o, f.GetValue(original));
			o.name = original.name + "(Clone)";
			return o;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			go.active = src.active;
			map[src] = go;
			foreach (Component c in src.components)
			{
				Component nc = c is Transform ? (c is RectTransform ? go.AddInternal(typeof(RectTransform)) : go.transform) : go.AddInternal(c.GetType());
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.parentT = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			foreach (var f in Serialization.SerializedFields(src.GetType()))
				if (!(src is Transform && (f.Name == "parentT" || f.Name == "children")))
					f.SetValue(dst, Serialization.Copy(f.GetValue(src), map));
			if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
		}
	}
}
