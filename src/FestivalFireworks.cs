/*
 * Plays a timed fireworks show on a UI object. The static Play uses the instance registered in
 * Awake, or else searches the GUI manager's children, inactive ones included. Open does nothing
 * until five seconds after the level loads. The coroutine creates fireworkCount fireworks from
 * random prefabs on its first run and reuses the stored list on later runs, placing each at a
 * random local position 0.2 seconds apart. Five seconds later it hides them one per frame and
 * deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;

public class FestivalFireworks : MonoBehaviour
{
   
   public static FestivalFireworks Instance;
    public Transform[] fireworkPrefab;
    public int fireworkCount;
    public float timeDelay = 0.2f;
    private List<GameObject> fireworks = new List<GameObject>();

    /// <summary>
    /// A reused buffer; Vector2 is a struct, so each caller of NewFireworkTransform gets its own
    /// copy of the returned value.
    /// </summary>
    private Vector2 fireworkTransform = new Vector2();
    
    private Vector2 NewFireworkTransform()
    {
        // Integer Random.Range excludes its maximum, so x falls in -450..449 and y in -250..249.
        fireworkTransform.x = Random.Range(-450, 450);
        fireworkTransform.y = Random.Range(-250, 250);
        return fireworkTransform;
    }

    private void Awake()
    {
        Instance = this;
    }

    public static void Play()
    {
        if (Instance == null)
        {
            Instance = GUIManager.Instance.GetComponentInChildren<FestivalFireworks>(true);
            if (Instance == null)
            {
                Debug.LogError("Fireworks is null");
                return;
            }
        }
        Instance.Open();
    }
    bool TryOpen()
    {
      return  Time.timeSinceLevelLoad >= 5;
    }
    public void Open()
    {
        if (!TryOpen())
            return;
        gameObject.SetActive(true);
        
        StartCoroutine(FireworkShow());
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
    
    
    public IEnumerator FireworkShow()
    {
        WaitForSeconds sec = new WaitForSeconds(0.2f);

        if (fireworks.Count < fireworkCount)
        {
            for (var i = 0; i < fireworkCount; i++)
            {
                Transform newFirework = Instantiate(fireworkPrefab[Random.Range(0, fireworkPrefab.Length)]);
                newFirework.SetParent(transform);
                newFirework.localScale = Vector3.one;
                newFirework.localPosition = NewFireworkTransform();
                newFirework.gameObject.SetActive(true);
                fireworks.Add(newFirework.gameObject);
                yield return sec;
            }
        }
        else
        {
            foreach (var firework in fireworks)
            {
                firework.transform.localPosition = NewFireworkTransform();
                firework.SetActive(true);
                yield return sec;
            }
        }
        
        yield return new WaitForSeconds(5);
        
        foreach (var firework in fireworks)
        {
            firework.SetActive(false);
            yield return null;
        }
        
        Close();
    }
}
