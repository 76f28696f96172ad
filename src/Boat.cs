/*
 * Runs a boat vehicle: it wiggles while enabled, tilts and plays its particles while on a path,
 * and on every player load is snapped to the path's last node, facing along the final segment.
 * Path completion goes either straight to the base or through PathDoneRoutine, depending on
 * whether the boat sits at the last node and on cooldown.
 */
using System.Collections;
using UnityEngine;
using Mimenia.SDK;

public class Boat : Vehicle
{ 
    public static Boat instance;

    private ParticleSystem particleSystem;

	[SerializeField]
	private float cooldown;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    protected override void Start()
    {
        Player.OnLoaded += OnLoad;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Player.OnLoaded -= OnLoad;
    }

    protected void OnLoad(Player player, bool first)
    {        
        StopCoroutine("StartPathRoutine");
        // Needs at least two path nodes; the heading is the direction from the second-to-last node
        // to the last.
        transform.position = path[(path.nodes.Length - 1)];
        transform.rotation = Quaternion.LookRotation(path[(path.nodes.Length - 1)] - path[(path.nodes.Length - 2)]);
        available = true;
    }

    void OnEnable()
    {        
        ToggleWiggle(true);
    }

    protected override void PathBegin(PathData _data)
    {
        base.PathBegin(_data);
        ToggleTilt(true);
        particleSystem.Play();
    }

    protected override void PathDone(PathData _data)
    {
        ToggleTilt(false);
        particleSystem.Stop();

		bool ended = (path.nodes[path.nodes.Length - 1]).transform.position == transform.position;
		if(!ended && cooldown < 0f) {
			StopCoroutine("PathDoneRoutine");
			StartCoroutine("PathDoneRoutine", _data);
		} else {
			base.PathDone(_data);
		}
    }

	private IEnumerator PathDoneRoutine(PathData _data) {
		while(cooldown > 0f)
			yield return new WaitForSeconds(1f);
		base.PathDone(_data);
	}

	private void OnTap() {
		Debug.Log("tap");
	}
}
