// Stand-in for the Unity engine (plain stand-in: no physics simulation, rendering or animation): Transform and
// RectTransform. World position = parent position + parent scale * local position (rotation does not move children).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentRef;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentRef; set => SetParent(value); }
		public Vector3 lossyScale => parentRef is null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale);
		public Vector3 position
		{
			get => parentRef is null ? localPosition : parentRef.position + Vector3.Scale(parentRef.lossyScale, localPosition);
			set => localPosition = parentRef is null ? value : Div(value - parentRef.position, parentRef.lossyScale);
		}

		static float Div(float a, float b) => b == 0 ? a : a / b;
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		// A snapshot of the direct children, so destroying or moving them while enumerating is safe.
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public Transform Find(string n)
		{
			foreach (var c in children) if (c.name == n) return c;
			return null;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Link(p);
			if (worldPositionStays)
			{
				position = pos;
				localScale = p is null ? scale : Div(scale, p.lossyScale);
			}
			if (!(p is null)) Engine.SetScene(gameObject, p.gameObject.inScene);
			Engine.Refresh(gameObject);
		}

		// Hierarchy link only: no world-position keeping and no lifecycle calls.
		internal void Link(Transform p)
		{
			if (!(parentRef is null)) parentRef.children.Remove(this);
			parentRef = p;
			if (!(p is null)) p.children.Add(this);
		}
	}

	// Every GameObject's transform is a RectTransform, so GetComponent<RectTransform>() works on UI and world objects alike.
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
