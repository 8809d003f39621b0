// Stand-in for the Unity engine (UnityEngine): the components that the scripts drive (animation, particles,
// sound, renderers, colliders, text and materials). Nothing is drawn or heard: each keeps what it was told.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	// Runs a placeholder controller given as data: the start state, the state that each trigger leads to from
	// the start state, and for a state its length in seconds and the state after it.
	public class Animator : Behaviour {
		public string start;
		public Dictionary<string, string> triggers = new Dictionary<string, string>();
		public Dictionary<string, float> lengths = new Dictionary<string, float>();
		public Dictionary<string, string> next = new Dictionary<string, string>();
		public float speed = 1;
		string state;
		float stateTime;
		Dictionary<string, bool> bools;

		public string current => state ?? start;

		public void SetTrigger(string name) {
			if (current == start && triggers.TryGetValue(name, out string to)) {
				state = to;
				stateTime = 0;
			}
		}

		public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;
		public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out bool value) && value;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(current);

		internal void Tick() {
			stateTime += Time.deltaTime * speed;
			if (lengths.TryGetValue(current ?? "", out float length) && stateTime >= length) {
				state = next[current];
				stateTime = 0;
			}
		}
	}

	public struct AnimatorStateInfo {
		readonly string state;
		public AnimatorStateInfo(string state) => this.state = state;
		public bool IsName(string name) => name == state;
	}

	public class Animation : Behaviour {
		public string[] clips = new string[0];
		Dictionary<string, AnimationState> states;
		public bool isPlaying { get; private set; }

		public AnimationClip GetClip(string name) => clips.Contains(name) ? new AnimationClip { name = name } : null;

		public AnimationState this[string name] {
			get {
				states ??= new Dictionary<string, AnimationState>();
				if (!states.ContainsKey(name))
					states[name] = new AnimationState();
				return states[name];
			}
		}

		public void Play() => isPlaying = true;
	}

	public class AnimationClip : Object { }

	public class AnimationState {
		public float speed = 1;
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool mute;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
	}

	public class Renderer : Behaviour { }

	public class Collider : Behaviour {
		public float size = 1;
	}

	public class TextMesh : Component {
		public string text;
	}

	public class Material : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture mainTexture;
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
	}
}
