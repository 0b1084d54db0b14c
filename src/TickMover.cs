/*
 * Spins this object and shows the frame id on each net tick. Awake registers it for post-simulate
 * callbacks and finds a TextMesh in children or parent; OnDestroy calls the registration again
 * with extra flags.
 */
using UnityEngine;
using Photon.Pun.Simple;
public class TickMover : MonoBehaviour, IOnPostSimulate
{
	Vector3 rotationPerTick;
	TextMesh tickText;
	void Awake()
	{
		NetMasterCallbacks.RegisterCallbackInterfaces(this);

		// Degrees per net tick: 360 times the fixed step times sendEveryXTick, e.g. 0.02 and 3
		// give 21.6, subtracted from the z angle on each tick.
		rotationPerTick = new Vector3(0, 0, 360 * (Time.fixedDeltaTime * TickEngineSettings.sendEveryXTick));

		tickText = GetComponentInChildren<TextMesh>();
		if (!tickText)
			tickText = GetComponentInParent<TextMesh>();

		if (tickText)
			tickText.text = "";
	}

	void OnDestroy()
	{
		NetMasterCallbacks.RegisterCallbackInterfaces(this, false, true);
	}

	public void OnPostSimulate(int frameId, int subFrameId, bool isNetTick)
	{
		if (!isNetTick)
			return;

		transform.eulerAngles -= rotationPerTick;

		if (tickText)
			tickText.text = frameId.ToString();
	}
}
