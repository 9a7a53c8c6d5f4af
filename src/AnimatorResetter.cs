/*
 * Keeps an Animator's parameters and layer states across a disable and enable, while putting the
 * hierarchy's transforms back to the pose captured at the first enable. OnDisable records the
 * non-trigger parameters and each layer's current state and time, then applies the transform
 * snapshot and rebinds the Animator. The next OnEnable pushes the recorded values back and
 * evaluates the Animator at once. Init runs lazily from OnDisable and sizes the stores, so the
 * first OnEnable restores nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AnimatorResetter : MonoBehaviour
{
	public Animator Animator;

	/// <summary>
	/// Taken once, at the first OnEnable, and its root is marked SkipThis, so only descendants get
	/// their transforms restored.
	/// </summary>
	private TransformState cache;

	/// <summary>
	/// Keyed by parameter name hash, and triggers are left out, so they are neither saved nor
	/// restored.
	/// </summary>
	private Dictionary<int, AnimatorParameterValue> m_Parameters;

	/// <summary>
	/// One entry per Animator layer, indexed by layer number, and filled by each OnDisable.
	/// </summary>
	private AnimatorLayerState[] m_LayerStates;

	private void Reset()
	{
		Animator = GetComponentInChildren<Animator>();
	}

	private void Init()
	{
		// Leaves both stores null, so the next OnDisable calls Init again and logs again.
		if (Animator == null)
		{
			Debug.LogError("Object " + this + " does not have an Animator inside");
		}
		else
		{
			m_Parameters = new Dictionary<int, AnimatorParameterValue>();
			AnimatorControllerParameter[] parameters = Animator.parameters;
			foreach (AnimatorControllerParameter parameter in parameters)
			{
				if (parameter.type != AnimatorControllerParameterType.Trigger)
				{
					AnimatorParameterValue parameterValue = new AnimatorParameterValue
					{
						m_Type = parameter.type
					};
					m_Parameters.Add(parameter.nameHash, parameterValue);
				}
			}
			m_LayerStates = new AnimatorLayerState[Animator.layerCount];
			for (int j = 0; j < m_LayerStates.Length; j++)
			{
				m_LayerStates[j] = new AnimatorLayerState();
			}
		}
	}

	private void OnEnable()
	{
		if (cache == null)
		{
			cache = new TransformState(base.transform)
			{
				SkipThis = true
			};
		}
		if (Animator != null && m_Parameters != null)
		{
			foreach (KeyValuePair<int, AnimatorParameterValue> parameter in m_Parameters)
			{
				switch (parameter.Value.m_Type)
				{
				case AnimatorControllerParameterType.Bool:
					Animator.SetBool(parameter.Key, parameter.Value.m_Bool);
					break;
				case AnimatorControllerParameterType.Float:
					Animator.SetFloat(parameter.Key, parameter.Value.m_Float);
					break;
				case AnimatorControllerParameterType.Int:
					Animator.SetInteger(parameter.Key, parameter.Value.m_Int);
					break;
				}
			}
			for (int i = 0; i < m_LayerStates.Length; i++)
			{
				// Restarts each layer in the state it was in at the last disable, at the same
				// normalized time.
				Animator.Play(m_LayerStates[i].m_ShortNameHash, i, m_LayerStates[i].m_NormalizedTime);
			}
			// A zero-delta update applies the restored parameters and states now, rather than at
			// the next frame.
			Animator.Update(0f);
		}
	}

	private void OnDisable()
	{
		// Init runs only here, on the first disable or while no Animator has been found.
		if (Animator == null || m_Parameters == null)
		{
			Init();
		}
		if (Animator != null)
		{
			foreach (KeyValuePair<int, AnimatorParameterValue> parameter in m_Parameters)
			{
				switch (parameter.Value.m_Type)
				{
				case AnimatorControllerParameterType.Bool:
					parameter.Value.m_Bool = Animator.GetBool(parameter.Key);
					break;
				case AnimatorControllerParameterType.Float:
					parameter.Value.m_Float = Animator.GetFloat(parameter.Key);
					break;
				case AnimatorControllerParameterType.Int:
					parameter.Value.m_Int = Animator.GetInteger(parameter.Key);
					break;
				}
			}
			for (int j = 0; j < m_LayerStates.Length; j++)
			{
				AnimatorStateInfo currentAnimatorStateInfo = Animator.GetCurrentAnimatorStateInfo(j);
				m_LayerStates[j].m_ShortNameHash = currentAnimatorStateInfo.shortNameHash;
				m_LayerStates[j].m_NormalizedTime = currentAnimatorStateInfo.normalizedTime;
			}
		}
		// The parameters and layer states are read above, before Rebind resets them to their
		// defaults, so OnEnable restores the state the object was disabled in.
		if (cache != null)
		{
			cache.Apply(base.transform);
			if (Animator != null)
			{
				Animator.Rebind();
			}
		}
	}
}
