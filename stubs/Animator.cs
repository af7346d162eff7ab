// Stand-in for Unity's Animator (UnityEngine). The states that a controller asset gives in Unity are
// given by the start as AnimatorState: a trigger enters its state, the state's behaviours hear of it,
// its animation events are sent to the GameObject at their time. While enabled, the Animator holds the
// bones in the pose they had when it first ran, as an animation does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HumanBodyBones { Hips, LeftHand, RightHand }

	public struct AnimatorStateInfo { }

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class AnimatorState
	{
		public string name;
		public float length = 0.5f;
		public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class Animator : Behaviour
	{
		public AnimatorState[] states;
		AnimatorState m_state;
		float m_time;
		List<string> m_triggers = new List<string>();
		(Transform bone, Vector3 position, Quaternion rotation)[] m_pose;

		public Transform GetBoneTransform(HumanBodyBones humanBoneId) =>
			GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == humanBoneId.ToString());

		public void SetTrigger(string name)
		{
			if (!m_triggers.Contains(name))
				m_triggers.Add(name);
		}

		internal void Step()
		{
			m_pose ??= GetComponentsInChildren<Transform>(true).Where(t => System.Enum.IsDefined(typeof(HumanBodyBones), t.name))
				.Select(t => (t, t.localPosition, t.m_localRotation)).ToArray();
			foreach (var b in m_pose)
			{
				b.bone.localPosition = b.position;
				b.bone.m_localRotation = b.rotation;
			}

			if (m_state == null)
			{
				m_state = states.FirstOrDefault(s => m_triggers.Remove(s.name));
				m_time = 0;
				foreach (var b in m_state?.behaviours ?? new StateMachineBehaviour[0])
					b.OnStateEnter(this, new AnimatorStateInfo(), 0);
				return;
			}

			float from = m_time;
			m_time += Time.deltaTime;
			foreach (var e in m_state.events.Where(e => e.time >= from && e.time < m_time))
				gameObject.SendMessage(e.functionName);
			if (m_time >= m_state.length)
			{
				var state = m_state;
				m_state = null;
				foreach (var b in state.behaviours)
					b.OnStateExit(this, new AnimatorStateInfo(), 0);
			}
		}
	}
}
