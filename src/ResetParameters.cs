/*
 * Lets every registered object be put back where it started: Awake adds it to a static list, Start
 * records its world position, rotation, parent and Rigidbody flags, and ResetAll restores them
 * all.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResetParameters : MonoBehaviour
{
	Vector3 startPosition;
	Vector3 startEulerAngles;
	bool lastKinematick;
	bool lastUseGravity;
	Transform lastParent;
	public static List<ResetParameters> listReset = new List<ResetParameters>();
	void Awake()
	{
		listReset.Add(this);
	}
	void Start()
	{
		startPosition = this.transform.position;
		startEulerAngles = this.transform.eulerAngles;
		// Rigidbody flags are recorded only when a Rigidbody exists; otherwise they stay false.
		Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();
		if (rb)
		{
			lastKinematick = rb.isKinematic;
			lastUseGravity = rb.useGravity;
		}
		lastParent = transform.parent;
	}

    public void ResetLocalPositionAndRotation()
    {
        if(transform)
        {
            transform.parent = lastParent;
            this.transform.position = startPosition;
            this.transform.eulerAngles = startEulerAngles;
            Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();
            if (rb)
            {
                // Velocity is zeroed so the body does not keep moving from its restored pose.
                rb.velocity = Vector3.zero;
                rb.isKinematic = lastKinematick;
                rb.useGravity = lastUseGravity;
            }
        }
    }
    public static void ResetAll()
    {
        foreach (var item in listReset)
        {
            if(item)
            item.ResetLocalPositionAndRotation();
        }
    }
}
