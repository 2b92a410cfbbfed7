using UnityEngine;
using System.Linq;

/// <summary>
/// Contains any code relating to the testing the system starts intact and when first created.
/// </summary>
public static class Validation
{
	/// <summary>
	/// Runs every validation testing method for MonoBehaviours that 
	/// implement the IValidate interface.
	/// </summary>
	/// <returns>True if all tests passed and False if one or more failed.</returns>
	public static bool ValidateEverything()
	{
		bool validAll = true;
		foreach (IValidate mb in Object.FindObjectsOfType<MonoBehaviour>().OfType<IValidate>())
		{
			if (!mb.Validate)
			{
				Debug.LogError(mb.ValidationStatusMessage);
				validAll = false;
			}
		}
		return validAll;
	}
}
