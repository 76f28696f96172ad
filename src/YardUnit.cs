using UnityEngine;

/// <summary>
/// Makes a unit stroll about its yard: it walks to random points within Radius of where it
/// started, resting a moment at each. Switched off, it stands still.
/// </summary>
public class YardUnit : MonoBehaviour
{
    public float Radius = 1f;
    public float Speed = 0.5f;
    public float Rest = 2f;

    private Vector3 home;
    private Vector3 goal;
    private float restUntil;

    private void Start()
    {
        home = transform.localPosition;
        goal = home;
    }

    private void Update()
    {
        if (Time.time < restUntil) return;
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, goal, Speed * Time.deltaTime);
        if ((transform.localPosition - goal).sqrMagnitude > 0.0001f) return;
        Vector2 step = Random.insideUnitCircle * Radius;
        goal = home + new Vector3(step.x, 0f, step.y);
        restUntil = Time.time + Rest;
    }
}
