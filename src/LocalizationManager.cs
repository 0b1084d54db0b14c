
/*
 * Sets the main thread's culture in Awake from the serialized name, which changes how that thread
 * formats and parses numbers and dates. An unknown culture name throws CultureNotFoundException.
 */
using System.Globalization;
using System.Threading;
using UnityEngine;

#pragma warning disable 0109

public class LocalizationManager : MonoBehaviour
{
	[Header("Culture Settings")]
	[SerializeField] protected string cultureInfo = "en-US";

	private void Awake()
	{
		var newCultureInfo = new CultureInfo(cultureInfo);
		Thread.CurrentThread.CurrentCulture = newCultureInfo;
	}
}
