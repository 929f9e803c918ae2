// Stand-in for the Unity engine: animation, sound, particles and materials hold their state and draw nothing;
// each sound played prints a line.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Component
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.GetValueOrDefault(name);
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying;

		public void Play() => PlayOneShot(clip);

		public void PlayOneShot(AudioClip sound)
		{
			isPlaying = true;
			System.Console.WriteLine($"sound {sound?.name} {gameObject.name}");
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor;
		public bool isPlaying;
		public void Play() => isPlaying = true;

		/// <summary>
		/// Removes the particles shown; this stand-in shows none.
		/// </summary>
		public void Clear()
		{
		}
	}

	public class Material : Object
	{
		public Color color;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector3> vectors = new Dictionary<string, Vector3>();
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.GetValueOrDefault(name);
		public void SetVector(string name, Vector3 value) => vectors[name] = value;
		public Vector3 GetVector(string name) => vectors.GetValueOrDefault(name);
	}

	public class Renderer : Component
	{
		Material[] shared = { new Material() };

		/// <summary>
		/// Setting either replaces the array, so a copied renderer never shares a change with its original.
		/// As in Unity, a destroyed renderer throws when its material is read.
		/// </summary>
		public Material material
		{
			get => destroyed ? throw new UnityException("The Renderer has been destroyed.") : shared[0];
			set
			{
				shared = (Material[])shared.Clone();
				shared[0] = value;
			}
		}

		public Material[] materials
		{
			get => (Material[])shared.Clone();
			set => shared = value;
		}
	}
}
