using UnityEngine;

public class LogChildCount : MonoBehaviour
{
	
	// Update is called once per frame
	void Update ()
	{
		Debug.Log(transform.childCount);
	}
}
