/*
 * Animates a token balance shown in two text fields and runs a polling loop tied to account and
 * logout events. SetUITokenAmount records the start and target values, and Update moves the
 * displayed number toward the target each frame. The loop runs while isVisibleForUpdate is set:
 * logging out clears the flag, which ends the loop at its next check, and a later account load
 * sets the flag and restarts the loop.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class tokenBalanceUIUpdater : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI tokenBalanceField;
	[SerializeField] private TextMeshProUGUI attributeTokenBalanceField;
	[SerializeField] private enumType BalanceType;
	enum enumType { METAMASKWALLETBALANCE, DORVEMEXWALLETBALANCE}
	private float desiredNumber;
	private float initialNumber;
	private float currentNumber;
	private bool UpdateBalance;
	public float animationTime = 2.5f;
    private bool isVisibleForUpdate;

    private void OnEnable()
    {
        isVisibleForUpdate = true;
        AccountProfile.AccountLoaded += VisibleForUpdate;
        AuthManager.LoggedOut += NotVisibleForUpdate;
    }

    private void OnDisable()
    {
        AccountProfile.AccountLoaded -= VisibleForUpdate;
        AuthManager.LoggedOut -= NotVisibleForUpdate;
    }

    private void VisibleForUpdate()
    {
        // The guard stops a second loop from starting while the flag is still set.
        if (!isVisibleForUpdate)
        {
            isVisibleForUpdate = true;
            StartCoroutine(UpdateBalanceLoop());
        }
    }

    private void NotVisibleForUpdate()
    {
        isVisibleForUpdate = false;
    }

    private void Start()
    {
        StartCoroutine(UpdateBalanceLoop());
    }

    private IEnumerator UpdateBalanceLoop()
    {
        while (isVisibleForUpdate)
        {
            // Until both singletons exist the loop checks again every frame. After that, each pass
            // waits for the token data and then ten more seconds.
            if (BlockchainApi.instance && AccountProfile.instance)
            {
                yield return new WaitUntil(() => BlockchainApi.instance.RALVOTIXTokenData != null);
                yield return new WaitForSeconds(10);
            }
            else
            {
                yield return null;
            }
        }
    }


    public void SetUITokenAmount(float value)
	{
		// Starting from the currently shown value lets a new target take over partway through an
		// animation.
		initialNumber = currentNumber;
		desiredNumber = value;
		UpdateBalance = true;
	}

	void Update()
	{
		if (UpdateBalance == true)
		{
			if(currentNumber != desiredNumber)
			{
				if (initialNumber < desiredNumber)
				{
					// Each step is proportional to the full distance, so any change takes about
					// 1/animationTime seconds. With 2.5, going from 10 to 20 at 0.02 s frames adds
					// 0.5 per frame and arrives in 0.4 s.
					currentNumber += animationTime * Time.deltaTime * (desiredNumber - initialNumber);
					if (currentNumber >= desiredNumber)
					{
						// Clamping prevents overshoot and makes the equality check true, which
						// then ends the animation.
						currentNumber = desiredNumber;
					}
				}
				else
				{
					currentNumber -= animationTime * Time.deltaTime * (initialNumber - desiredNumber);
					if(currentNumber <= desiredNumber)
					{
						currentNumber = desiredNumber;
					}
				}
				// The "00.00" format pads to at least two integer digits and two decimals, so 5.5
				// shows as "05.50".
				tokenBalanceField.text = currentNumber.ToString("00.00");
				attributeTokenBalanceField.text = currentNumber.ToString("00.00");
			}
			else
			{
				if (currentNumber == desiredNumber)
				{
					UpdateBalance = false;
				}
			}
		}
	}
}
