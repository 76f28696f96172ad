/*
 * Moves a sprite like a simple particle. Each frame, speed drives position and rotation, gravity
 * and per-axis drag change the speed, and an optional bounce happens at local y 0. The sprite
 * fades and is destroyed after Life seconds.
 */
using UnityEngine;

public class ObjectParticle : MonoBehaviour
{
    public float Life;
    public Vector3 AngleSpeed;
    public Vector3 Speed;
    public Vector3 Drag = Vector3.one;
    public Vector3 Gravity;
    public bool UseBounce;

    private SpriteRenderer Spr;
    private Transform Trans;
    private float Time;

    void Awake()
    {
        Spr = GetComponent<SpriteRenderer>();
        Trans = transform;
        hideFlags = HideFlags.HideInHierarchy;
    }

    void Update()
    {
        Trans.localPosition += Speed * UnityEngine.Time.deltaTime;
        Trans.Rotate(AngleSpeed * UnityEngine.Time.deltaTime);
        // Drag is applied once per frame, not per second; a value of 1 on an axis means no
        // slowing.
        Speed = Vector3.Scale(Speed + Gravity * UnityEngine.Time.deltaTime, Drag);

        if (UseBounce)
        {
            if (Trans.localPosition.y <= 0 && Speed.y < 0)
            {
                Trans.localPosition = Trans.localPosition.SetY(-0.1f);
                // Pushes the object just below zero and reverses vertical speed at half strength.
                Speed = Vector3.Scale(Speed, new Vector3(1f, -0.5f, 1f));
            }
        }

        // Alpha stays at 1 or above until three quarters of Life, then falls to 0 at Life.
        Spr.color = new Color(1, 1, 1, 4 - 4 * Time/Life);

        // Checked before Time advances, so the object survives one extra frame past Life.
        if (Time > Life)
        {
            Destroy(gameObject);
        }
            
        Time += UnityEngine.Time.deltaTime;
    }
}
