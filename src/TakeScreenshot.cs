using UnityEngine;

public class TakeScreenshot : MonoBehaviour
{
	int screenshotIndex;
	public int supersize = 4;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F5))
		{
			Take();
		}
	}
	public void Take()
	{
		// supersize multiplies the resolution; 4 on a 1920x1080 screen gives 7680x4320. The index
		// restarts at 0 each session, so earlier files get overwritten.
		Application.CaptureScreenshot("Screenshot_" + screenshotIndex++ + ".png", supersize);
		Debug.Log("Screenshot saved: Screenshot_" + (screenshotIndex - 1));
	}
}
