/*
 * Each frame forces every listed clip on the Animation component to be enabled with the given
 * speed and weight. A speed of zero pins the clip at Frame.
 */
using UnityEngine;

public class DebugAnimation : MonoBehaviour 
{
	[System.Serializable]
	public class Action
	{
		public AnimationClip Clip;
		public int Frame;
		public float Speed = 1.0f;
		public float Weight = 1.0f;
	}
	
	public Action[] Actions;
	
	void Update()
	{
		foreach(Action action in Actions)
		{
			AnimationState state = GetComponent<Animation>()[action.Clip.name];
			state.enabled = true;
			state.speed = action.Speed;
			state.weight = action.Weight;
			if(Mathf.Approximately(action.Speed, 0.0f))
			{
				// Frame is counted at 30 frames per second. Example: Frame 45 gives a time of 1.5
				// s.
				state.time = action.Frame / 30.0f;
			}
		}
	}
}
