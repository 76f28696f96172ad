/*
 * Holds Inspector-assigned references for one tourist row: name and status texts, an avatar, and
 * two task images, each paired with a status image.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;

public class TouristLine : MonoBehaviour {
    [SerializeField] Text touristName;
    [SerializeField] Text touristStatus;
    [SerializeField] Image touristAvatar;
    [SerializeField] Image touristTaskFirst;
    [SerializeField] Image touristTaskFirstStatus;
    [SerializeField] Image touristTaskSecond;
    [SerializeField] Image touristTaskSecondStatus;
    public void Init() {

    }
}
