// Stand-in for Unity's animation holders (Unity is not on this machine): Animator (Mecanim), its state info and parameters,
// RuntimeAnimatorController, the legacy Animation component with AnimationState, and AnimationClip. No poses are sampled:
// each layer keeps the state last played and its time, which advances with the game clock (Time.time) times speed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public AnimationClip() { name = ""; }
		// Seconds; set where the clip is made, since no clip data is loaded here.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool isLooping => wrapMode == WrapMode.Loop;
	}

	public class RuntimeAnimatorController : Object
	{
		// The clips its states play; a state and its clip share a name.
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; } = "";
		public int nameHash => Animator.StringToHash(name);
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_Name, m_Path, m_Tag;
		internal float m_Length, m_NormalizedTime, m_Speed;
		internal bool m_Loop;

		public int shortNameHash => m_Name;
		public int nameHash => m_Path;
		public float length => m_Length;
		public float normalizedTime => m_NormalizedTime;
		public float speed => m_Speed;
		public bool loop => m_Loop;
	}

	public class Animator : Behaviour
	{
		class Layer
		{
			public int state, defaultState;
			public bool hasDefault;
			public float time, weight;
			public readonly HashSet<int> known = new HashSet<int>();
		}

		class Param
		{
			public AnimatorControllerParameter info;
			public float f;
			public int i;
			public bool b;
		}

		RuntimeAnimatorController m_Controller;
		// Playback state is not serialized: a copy made by Instantiate starts afresh, as in Unity.
		[NonSerialized] readonly List<Layer> m_Layers = new List<Layer>();
		[NonSerialized] readonly Dictionary<int, Param> m_Params = new Dictionary<int, Param>();
		[NonSerialized] readonly Dictionary<int, string> m_StateNames = new Dictionary<int, string>();
		[NonSerialized] float m_LastSync = float.NaN;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
		public bool isInitialized => m_Controller != null && isActiveAndEnabled;
		/// <summary>
		/// Counts the layers that Play and the state queries have touched, at least one, once a
		/// controller is set; Unity reports the number of layers the controller itself defines.
		/// </summary>
		public int layerCount => m_Controller == null ? 0 : Math.Max(1, m_Layers.Count);

		// Unity hashes names with CRC-32.
		static uint[] s_Crc;
		public static int StringToHash(string name)
		{
			if (s_Crc == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_Crc = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
				crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		Layer GetLayer(int index)
		{
			if (index < 0) index = 0;
			while (m_Layers.Count <= index) m_Layers.Add(new Layer { weight = m_Layers.Count == 0 ? 1f : 0f });
			return m_Layers[index];
		}

		AnimationClip ClipOf(int stateHash)
			=> m_Controller?.animationClips?.FirstOrDefault(c => c != null && StringToHash(c.name) == stateHash);

		// A state with no clip lasts one second, as an empty state does in Unity.
		float LengthOf(int stateHash)
		{
			AnimationClip clip = ClipOf(stateHash);
			return clip != null && clip.length > 0f ? clip.length : 1f;
		}

		// Brings the layers' times up to the game clock.
		void Sync()
		{
			float now = Time.time;
			if (!float.IsNaN(m_LastSync) && isActiveAndEnabled)
				Advance(now - m_LastSync);
			m_LastSync = now;
		}

		void Advance(float deltaTime)
		{
			foreach (Layer l in m_Layers) l.time += deltaTime * speed;
		}

		public void Update(float deltaTime)
		{
			Sync();
			Advance(deltaTime);
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_StateNames[StringToHash(stateName)] = stateName;
			Play(StringToHash(stateName), layer, normalizedTime);
		}
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

		// Without normalizedTime a state that is already playing keeps its time; otherwise it starts at the given point.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			Sync();
			Layer l = GetLayer(layer);
			if (!l.hasDefault) { l.defaultState = stateNameHash; l.hasDefault = true; }
			l.known.Add(stateNameHash);
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (l.state == stateNameHash && l.time > 0f) return;
				normalizedTime = 0f;
			}
			l.state = stateNameHash;
			l.time = normalizedTime * LengthOf(stateNameHash);
		}

		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f)
		{
			Play(stateName, layer, 0f);
			GetLayer(layer).time = fixedTime;
		}

		// Transitions are not blended here: the target state is entered at once.
		public void CrossFade(string stateName, float normalizedTransitionDuration) { CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
		{
			m_StateNames[StringToHash(stateName)] = stateName;
			CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
		}
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateHashName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
		}
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			PlayInFixedTime(stateName, layer, fixedTimeOffset);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			Layer l = GetLayer(layerIndex);
			float length = LengthOf(l.state);
			AnimationClip clip = ClipOf(l.state);
			string name;
			m_StateNames.TryGetValue(l.state, out name);
			// The full path always hashes a Base Layer prefix, whatever layerIndex is, and a state
			// only ever played by hash gets its short hash as its path; in Unity the path carries
			// the name of the layer the state is on.
			return new AnimatorStateInfo
			{
				m_Name = l.state,
				m_Path = name != null ? StringToHash("Base Layer." + name) : l.state,
				m_Length = length,
				m_NormalizedTime = l.time / length,
				m_Speed = speed,
				m_Loop = clip != null && clip.isLooping,
			};
		}

		// A state is known once its controller has a clip of that name or it was played on the layer.
		public bool HasState(int layerIndex, int stateID) => ClipOf(stateID) != null || GetLayer(layerIndex).known.Contains(stateID);

		// Back to each layer's first state at its start, and the parameters to their defaults.
		public void Rebind()
		{
			Sync();
			foreach (Layer l in m_Layers) { l.state = l.defaultState; l.time = 0f; }
			foreach (Param p in m_Params.Values) { p.f = p.info.defaultFloat; p.i = p.info.defaultInt; p.b = p.info.defaultBool; }
		}

		public AnimatorControllerParameter[] parameters => m_Params.Values.Select(p => p.info).ToArray();

		/// <summary>
		/// Setting a parameter the controller lacks creates it here with the given type, while
		/// Unity warns that the parameter does not exist and changes nothing. A trigger also stays
		/// set until ResetTrigger, since no transition consumes it.
		/// </summary>
		Param GetParam(int id, AnimatorControllerParameterType type, string name = null)
		{
			if (!m_Params.TryGetValue(id, out Param p))
				m_Params[id] = p = new Param { info = new AnimatorControllerParameter { name = name ?? id.ToString(), type = type } };
			return p;
		}

		public void SetFloat(string name, float value) { GetParam(StringToHash(name), AnimatorControllerParameterType.Float, name).f = value; }
		public void SetFloat(int id, float value) { GetParam(id, AnimatorControllerParameterType.Float).f = value; }
		public float GetFloat(int id) => m_Params.TryGetValue(id, out Param p) ? p.f : 0f;
		public void SetInteger(string name, int value) { GetParam(StringToHash(name), AnimatorControllerParameterType.Int, name).i = value; }
		public void SetInteger(int id, int value) { GetParam(id, AnimatorControllerParameterType.Int).i = value; }
		public int GetInteger(int id) => m_Params.TryGetValue(id, out Param p) ? p.i : 0;
		public void SetBool(string name, bool value) { GetParam(StringToHash(name), AnimatorControllerParameterType.Bool, name).b = value; }
		public void SetBool(int id, bool value) { GetParam(id, AnimatorControllerParameterType.Bool).b = value; }
		public bool GetBool(int id) => m_Params.TryGetValue(id, out Param p) && p.b;
		public void SetTrigger(string name) { GetParam(StringToHash(name), AnimatorControllerParameterType.Trigger, name).b = true; }
		public void SetTrigger(int id) { GetParam(id, AnimatorControllerParameterType.Trigger).b = true; }
		public void ResetTrigger(int id) { GetParam(id, AnimatorControllerParameterType.Trigger).b = false; }
	}

	[Serializable]
	public sealed class AnimationState
	{
		internal float m_Time;
		internal Animation m_Owner;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public float time { get { m_Owner?.Sync(); return m_Time; } set { m_Owner?.Sync(); m_Time = value; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

		// A once-only state stops at its end; looping and ping-pong ones play on.
		internal bool Running => enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || m_Time < length);
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		[NonSerialized] float m_LastSync = float.NaN;

		public AnimationClip clip { get; set; }
		/// <summary>
		/// Only stored: nothing here plays the default clip when the object starts, as Unity does
		/// when this is true.
		/// </summary>
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		internal void Sync()
		{
			float now = Time.time;
			if (!float.IsNaN(m_LastSync) && isActiveAndEnabled)
				foreach (AnimationState s in m_States)
					if (s.enabled)
					{
						s.m_Time += (now - m_LastSync) * s.speed;
						if (s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong && s.wrapMode != WrapMode.ClampForever && s.m_Time >= s.length)
						{
							s.enabled = false;
							s.m_Time = 0f;
						}
					}
			m_LastSync = now;
		}

		public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
		public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();

		public bool isPlaying { get { Sync(); return m_States.Any(s => s.Running); } }
		public bool IsPlaying(string name) { Sync(); AnimationState s = this[name]; return s != null && s.Running; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState s = this[newName];
			if (s == null) m_States.Add(s = new AnimationState { name = newName, m_Owner = this });
			s.clip = clip;
			s.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
			if (this.clip == null) this.clip = clip;
		}

		public bool Play() => Play(PlayMode.StopSameLayer);
		public bool Play(PlayMode mode) => clip != null && Play(m_States.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name, mode);
		public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

		// Stops the others and plays the named state from its start; false when there is no such state.
		public bool Play(string animation, PlayMode mode)
		{
			Sync();
			AnimationState target = this[animation];
			if (target == null)
			{
				if (clip == null || clip.name != animation) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
				AddClip(clip, animation);
				target = this[animation];
			}
			// mode is ignored: every other state stops, whatever its layer or the PlayMode given.
			foreach (AnimationState s in m_States) if (s != target) { s.enabled = false; s.weight = 0f; }
			target.enabled = true;
			target.weight = 1f;
			target.m_Time = 0f;
			return true;
		}

		// The fade is not blended here: the named state takes over at once.
		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Sync();
			AnimationState target = this[animation];
			if (target == null) { Play(animation, mode); return; }
			bool wasPlaying = target.Running;
			foreach (AnimationState s in m_States) if (s != target) { s.enabled = false; s.weight = 0f; }
			target.enabled = true;
			target.weight = 1f;
			if (!wasPlaying) target.m_Time = 0f;
		}

		public void Stop() { Sync(); foreach (AnimationState s in m_States) { s.enabled = false; s.m_Time = 0f; } }
	}
}
