/*
 * Declares a MonoBehaviour component whose Start and Update callbacks hold no code.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageButton : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
