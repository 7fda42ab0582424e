// Stand-in for the Unity engine (plain stand-in: no physics simulation, rendering or animation): colliders, renderers,
// Animator (parameters stored only), AudioSource (Play logs the clip) and the asset types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Bounds: centre = position + offset, size = the box size times the world scale. A box with no size set is
	// 64x64 when its object has a SpriteRenderer (the placeholder sprite size), else 1x1.
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		internal virtual Vector2 LocalSize => DefaultSize;
		internal Vector2 DefaultSize => GetComponent<SpriteRenderer>() != null ? new Vector2(Renderer.SpriteSize, Renderer.SpriteSize) : Vector2.one;
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 z = LocalSize;
				return new Bounds(transform.position + new Vector3(offset.x * s.x, offset.y * s.y),
					new Vector3(Math.Abs(z.x * s.x), Math.Abs(z.y * s.y), 0));
			}
		}
		public bool OverlapPoint(Vector2 p)
		{
			Bounds b = bounds;
			return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 _size;
		bool sized;
		public Vector2 size { get => sized ? _size : DefaultSize; set { _size = value; sized = true; } }
		internal override Vector2 LocalSize => size;
	}

	public class Collision2D { }

	public class Renderer : Component
	{
		internal const float SpriteSize = 64;
		public Material material { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		// A 64x64 box (the placeholder sprite) at the transform, scaled by it.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(SpriteSize * s.x), Math.Abs(SpriteSize * s.y), 0));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
	}

	public struct AnimatorStateInfo { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool isPlaying => false;
		public bool playOnAwake { get; set; } = true;
		public void Play() => Debug.Log("[sound] " + (clip == null ? "null" : clip.name));
	}

	public sealed class AudioClip : Object { }
	public sealed class Sprite : Object { }
	public class Material : Object { }
	public class RuntimeAnimatorController : Object { }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class ScriptableObject : Object { }

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
