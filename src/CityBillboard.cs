/*
 * Registers the city name with the player's save under "city" on Awake and keeps the live instance
 * reachable statically. Setting or loading a name updates the label and raises OnNameLoad with the
 * shown name, which is DefaultName while no name is set.
 */
using System;
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sign with the city's name. The name is saved with the player; loading or renaming tells
/// OnNameLoad.
/// </summary>
public class CityBillboard : MonoBehaviour
{
    public static CityBillboard Instance { get; private set; }

    public static event Action<string> OnNameLoad;

    public string DefaultName = "New City";

    [SerializeField]
    private Text nameText;

    private string cityName;

    public string CityName
    {
        get { return string.IsNullOrEmpty(cityName) ? DefaultName : cityName; }
    }

    private void Awake()
    {
        Instance = this;
        PlayerData.SerializationSubscribe<JsonObject>("city", Serialize, Deserialize);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void SetCityName(string _name)
    {
        cityName = _name;
        Show();
    }

    private void Show()
    {
        nameText.text = CityName;
        if (OnNameLoad != null) OnNameLoad(CityName);
    }

    private JsonObject Serialize(Player _player)
    {
        // The raw name is saved, not the default, so an unnamed city stays unnamed after loading.
        return new JsonObject { { "n", cityName ?? string.Empty } };
    }

    private void Deserialize(Player _player, JsonObject _data)
    {
        object name;
        // A missing entry or a non-string value leaves cityName null, so DefaultName is shown.
        cityName = _data != null && _data.TryGetValue("n", out name) ? name as string : null;
        Show();
    }
}
