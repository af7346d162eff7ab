using UnityEngine;

/// <summary>
/// Keeps this object at the target plus an offset: the camera on the player's hips, a tag above its
/// character.
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;

	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
	}

	void LateUpdate()
	{
		if (target) {
			transform.position = target.position + offset;
		}
	}
}
