/*
 * Publishes the shop button through a static Instance set in Awake. Reset fills Button from the
 * same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour
{
    public static ShopButton Instance;
    public Button Button;

    private void Awake()
    {
        Instance = this;
    }

    void Reset()
    {
        Button = GetComponent<Button>();
    }
}
