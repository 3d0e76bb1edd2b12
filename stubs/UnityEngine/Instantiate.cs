// Part of the Unity engine stand-in: Object.Instantiate, copying a hierarchy with its components' serialized fields.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is GameObject go)
                return CloneTree(go, parent, worldPositionStays, position, rotation, map);
            if (original is Component c)
            {
                CloneTree(c.gameObject, parent, worldPositionStays, position, rotation, map);
                return map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Serializer.CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            var root = CopyObjects(original, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                    Serializer.CopyFields(from, pair.Value, map);
                if (pair.Key is Behaviour b)
                    ((Behaviour)pair.Value).isEnabled = b.isEnabled;
            }
            root.name = original.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
                t.SetParent(parent, worldPositionStays, false);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            if (parent != null && parent.gameObject.isAsset)
                return root;
            foreach (var copy in map.Values)
            {
                if (copy is GameObject g)
                {
                    g.isAsset = false;
                    Player.Register(g);
                }
            }
            root.SyncTree();
            return root;
        }

        // New objects and empty components mirroring the original, kept out of the scene until filled in.
        static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, true) { tag = original.tag, layer = original.layer, isActive = original.activeSelf };
            map[original] = go;
            if (original.transform is RectTransform)
                go.AddComponentRaw(typeof(RectTransform));
            go.transform.CopyValues(original.transform);
            map[original.transform] = go.transform;
            foreach (var c in original.components)
                if (!(c is Transform))
                    map[c] = go.AddComponentRaw(c.GetType());
            foreach (var child in original.transform.children)
                CopyObjects(child.gameObject, map).transform.SetParent(go.transform, false, false);
            return go;
        }
    }
}
