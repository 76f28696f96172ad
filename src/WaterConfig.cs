/*
 * Finds four scene objects by name at Start and flips each one's active state on demand. Each
 * Check method inverts activeSelf of its object, so two calls restore the original state.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterConfig : MonoBehaviour {

    public GameObject waterObj;
    public GameObject riversObj;
    public GameObject stoneObj;
    public GameObject lightObj;

	// Use this for initialization
	void Start () {
        // GameObject.Find only finds active objects, so any object inactive at Start stays null
        // here.
        waterObj = GameObject.Find("Water");
        riversObj = GameObject.Find("Rivers");
        stoneObj = GameObject.Find("map_newRock4_1_kuskami3_2_export");
        lightObj = GameObject.Find("Directional light");
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// Same effect as SetActive(!activeSelf).
    /// </summary>
    public void CheckWater()
    {
        if (waterObj.activeSelf)
        {
            waterObj.SetActive(false);
        }
        else
        {
            waterObj.SetActive(true);
        }
    }

    public void CheckRivers()
    {
        if (riversObj.activeSelf)
        {
            riversObj.SetActive(false);
        }
        else
        {
            riversObj.SetActive(true);
        }
    }

    public void CheckStone()
    {
        if (stoneObj.activeSelf)
        {
            stoneObj.SetActive(false);
        }
        else
        {
            stoneObj.SetActive(true);
        }
    }

    public void CheckLight()
    {
        if (lightObj.activeSelf)
        {
            lightObj.SetActive(false);
        }
        else
        {
            lightObj.SetActive(true);
        }
    }
}
