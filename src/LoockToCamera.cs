using UnityEngine;

/// <summary>
/// Turns this object toward the camera every frame, for name tags.
/// </summary>
public class LoockToCamera : MonoBehaviour
{
	private Transform mainCamera;

	// Use this for initialization
	void Start()
	{
		if (mainCamera == null)
		{
			// Takes whichever Camera FindObjectOfType returns first.
			mainCamera = FindObjectOfType<Camera>().transform;
		}
	}

	// Update is called once per frame
	void Update()
	{
		transform.LookAt(mainCamera.position);
	}
}
