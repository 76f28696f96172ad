/*
 * Controls the flying ship vehicle that sails to the board-quest target port. The ship counts as
 * unlocked once the player reaches the board quests' appear level and that port is repaired. After
 * the current player loads, and only if a target port exists, it hooks camera clicks and runs
 * Start, which summons the ship at speed-up speed. Send records the send time and raises
 * OnShipSend. Finishing a path while available completes the current board quest, shows the board
 * quests and raises OnShipReturn.
 */
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tools;
using UnityEngine;

public class FlyingShip : Vehicle
{
	/// <summary>
	/// Set in Awake, so the most recently awakened ship is the one referenced.
	/// </summary>
	public static FlyingShip instance;
	public bool IsFirst { get; set; }
	public long SendTime { get; set; }

	[Tooltip("Нормальная скорость корабля")]
	public float defaultSpeed = 5f;
	[Tooltip("Скорость корабля при ускорении")]
	public float speedUpSpeed = 10f;

	public bool TargetIsRepaired
	{
		get
		{
			// The target is cast to EntityPort, and having no target counts as not repaired.
			EntityPort port = (EntityPort)Player.Active.BoardQuests.GetTarget();
			if (port != null)
			{
				return port.IsRepaired;
			}
			return false;
		}
	}

	public override bool unlocked
	{
		get { return Player.Active.BoardQuests.appearLevel <= Player.Active.level && TargetIsRepaired; }
	}

	protected override void Awake()
	{
		base.Awake();
		Player.OnAfterLoaded += PlayerOnOnAfterLoaded;
		instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Player.OnAfterLoaded -= PlayerOnOnAfterLoaded;
		GameCamera.OnClick -= OnClick;
	}

	protected override void Start()
	{
		SpeedUp();
	}

	void PlayerOnOnAfterLoaded(Player player, bool _isFirstLoad)
	{
		if (player.IsCurrent())
		{
			EntityPort port = (EntityPort)Player.Active.BoardQuests.GetTarget();
			if (port != null)
			{
				// Removing before adding keeps repeated loads from stacking click handlers.
				GameCamera.OnClick -= OnClick;
				GameCamera.OnClick += OnClick;
				Start();
			}
		}
	}

	public void StartShip()
	{
		IsFirst = true;
		// The first trip starts at the first node of pathFirst, at default speed, on the forward
		// leg, with the camera following.
		transform.position = pathFirst[0];
		speed = defaultSpeed;
		IsGoingBack = false;
		IsPathReversed = false;
		Set(new PathData(pathFirst.nodes));
		StartCoroutine(ShowShip(GameCamera.ZoomLevel.Normal));
	}

	IEnumerator ShowShip(GameCamera.ZoomLevel zoomLevel)
	{
		// The camera starts following only after a 2-second delay. The final 5-second wait has no
		// further effect.
		yield return new WaitForSeconds(2);
		GameCamera.instance.Follow(transform);
		GameCamera.instance.Zoom(zoomLevel);
		yield return new WaitForSeconds(5);
	}

	void OnClick(Transform trans)
	{
		if (Player.Active.IsCurrent())
		{
			EntityBase port = Player.Active.Entities.GetEntity<EntityPort>();
			if (port != null)
			{
				// Opens the orders window only when the clicked transform is this ship and the
				// port found among the player's entities is repaired.
				if ( !(trans != transform || !((EntityPort)port).IsRepaired) )
					GUIManager.Instance.OpenWindow<UIOrdersInterface>();
			}
		}
	}

	public void Send(Vehicle.EventHandler onReturn = null)
	{
		base.Send(onReturn);
		if (IsFirst)
		{
			// The camera follows the ship only while IsFirst is set.
			StartCoroutine(ShowShip(GameCamera.ZoomLevel.Normal));
		}
		SendTime = Clocks.time;
		if (OnShipSend != null)
			OnShipSend();
	}

	protected override void PathBegin(PathData _data)
	{
		ToggleWiggle(false);
		base.PathBegin(_data);
		if (!IsGoingBack)
		{
			// SendTime is refreshed only on outbound legs, not on the way back.
			SendTime = Clocks.time;
		}

	}

	protected override void PathDone(PathData _data)
	{
		speed = defaultSpeed;
		// Clearing the heading makes the next movement reseed it from the current forward
		// direction.
		lookVector = null;
		ToggleWiggle(true);

		base.PathDone(_data);

		if (available)
		{
			if (Player.Current.BoardQuests.CurrentQuest != null)
			{
				Player.Current.BoardQuests.complete(Player.Current.BoardQuests.CurrentQuest);
			}
			Player.Active.BoardQuests.ShowSafe();
			if (OnShipReturn != null)
			{
				OnShipReturn();
			}
		}
	}

	private Vector3? lookVector;
	protected override void OnMove(Transform _trans,  Vector3 _positionPrevious, Vector3 _positionCurrent, Quaternion _nodeRotation)
	{
		Vector3 diff = _positionCurrent - _positionPrevious;
		float diffLen = diff.magnitude;
		// Steps below 0.001 are skipped so the direction is never divided by a near-zero length.
		if (diffLen < 0.001f)
			return;
		Vector3 dir = diff / diffLen;
		if (lookVector != null)
		{
			// The blend grows with the distance moved and the frame time. For example, a 1-unit
			// step at 60 fps gives 0.25 + 0.1/60 ≈ 0.252, turning the heading about a quarter of
			// the way toward the new direction.
			lookVector = Vector3.Lerp(lookVector.Value, dir, 0.25f*diffLen + 0.1f*Time.deltaTime);
			_trans.localRotation  = Quaternion.LookRotation(lookVector.Value, Vector3.up);
		}
		else
		{
			// The first move only seeds the heading from the current forward direction and does
			// not rotate.
			lookVector = transform.forward;
		}
	}

	public void SpeedUp()
	{
		speed = speedUpSpeed;
		// Stopping all coroutines also cancels a pending ShowShip camera follow.
		StopAllCoroutines();
		Summon();
		ReturnTime = -1;
	}

	public System.Action OnShipSend;
	public System.Action OnShipReturn;
}
