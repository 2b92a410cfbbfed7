using UnityEngine;

/// <summary>
/// Maintains standard unit prefixes and gloabally setting and getting functionality.
/// </summary>
public class StandardUnits : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
