// Stand-in for the Unity engine API: the animator with its parameters and a plain state list in place of animation clips.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[SerializeField]
		RuntimeAnimatorController m_Controller;
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly List<int> m_Triggers = new List<int>();
		AnimatorState m_State;
		float m_StateTime;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; m_State = null; }
		}

		public static int StringToHash(string name) { return Engine.Hash(name); }

		public void SetTrigger(string name)
		{
			int id = StringToHash(name);
			if (!m_Triggers.Contains(id))
				m_Triggers.Add(id);
		}

		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { int id = StringToHash(name); return m_Bools.TryGetValue(id, out bool v) && v || m_Triggers.Contains(id); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return m_Floats.TryGetValue(id, out float v) ? v : 0; }

		public void Reset()
		{
			m_Floats.Clear();
			m_Bools.Clear();
			m_Triggers.Clear();
			m_State = null;
			if (m_Controller != null && m_Controller.states.Count > 0)
				MoveTo(m_Controller.states[0]);
		}

		// One update: enter the default state, or follow a trigger named for a state, or let time run out the state.
		internal void UpdateAnimator(float dt)
		{
			List<AnimatorState> states = m_Controller.states;
			if (states.Count == 0)
				return;
			if (m_State == null) {
				MoveTo(states[0]);
				return;
			}
			// A trigger here jumps straight to the state of the same name and is used up, while
			// one naming no state stays set; in Unity, triggers act only through transition
			// conditions.
			foreach (int id in m_Triggers) {
				AnimatorState s = states.Find(x => StringToHash(x.name) == id);
				if (s != null) {
					m_Triggers.Remove(id);
					MoveTo(s);
					return;
				}
			}
			AnimatorState current = m_State;
			float before = m_StateTime;
			m_StateTime += dt;
			if (current.length > 0 && (before >= current.length || m_StateTime < current.length))
				return;
			if (current.length > 0 && !string.IsNullOrEmpty(current.eventName))
				gameObject.SendMessage(current.eventName);
			string next = !string.IsNullOrEmpty(current.condition) && !GetBool(current.condition) ? current.nextIfFalse : current.next;
			AnimatorState target = states.Find(x => x.name == next);
			if (m_State == current && target != null)
				MoveTo(target);
		}

		void MoveTo(AnimatorState state)
		{
			// Behaviours get an empty AnimatorStateInfo and layer 0 here; Unity passes the state's
			// actual info and layer index.
			if (m_State != null)
				foreach (StateMachineBehaviour b in m_State.behaviours)
					b.OnStateExit(this, new AnimatorStateInfo(), 0);
			m_State = state;
			m_StateTime = 0;
			foreach (StateMachineBehaviour b in state.behaviours)
				b.OnStateEnter(this, new AnimatorStateInfo(), 0);
		}
	}

	public struct AnimatorStateInfo
	{
	}

	public class RuntimeAnimatorController : Object
	{
		public List<AnimatorState> states = new List<AnimatorState>();
	}

	// One state: length 0 stays until a trigger; at length the event is sent and next (or nextIfFalse when the bool condition is false) follows.
	[Serializable]
	public class AnimatorState
	{
		public string name;
		public float length;
		public string next;
		public string condition;
		public string nextIfFalse;
		public string eventName;
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
