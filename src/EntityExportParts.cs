/*
 * Runs a repairable port that generates BoxCount delivery requests, lets the player pay items to
 * complete each one, and then sends its Train away for a cooldown. SendShip sets NextArriveTime,
 * and RWaitForTime polls until that time passes, then summons the vehicle with ShipReturn as the
 * callback. ShipReturn clears IsCollected and brings the driver back. Clicking while the vehicle
 * is present and all requests are complete pays out the rewards through TakeRewards, after which
 * new requests are generated. The driver citizen is tracked through global entity create and
 * destroy events, and the send counts, arrival time and requests are saved and restored.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;

[RequireComponent( typeof (ComponentMapObject) )]
public class EntityExportParts : EntityRepairable, Mimenia.SDK.Plugins.PushNotifications.ISender
{
    [Header("Восстановление")]
    [Tooltip("Уровень доступа")]
    [SerializeField]
    private int level;
    [Tooltip("Время восстановления")]
    [SerializeField]
    private int time;
    [Tooltip("Цена восстановления в монетах")]
    [SerializeField]
    private int price;
    
    [SerializeField]
    [Header("Tasks")]
    [Id( typeof(TaskDatabase) )]
    private int requestGenerator;
    [NonSerialized]
    public int SendCountToday;
    [NonSerialized]
    public int SendCount;
    [NonSerialized]
    public long NextArriveTime;
    public int BoxCount = 3;

    /// <summary>
    /// With the default expression, SendShip raises SendCount before evaluating it, so the first
    /// send has C = 1 and waits 60 + 60 = 120; from C = 299 on, the result stays at the 18000 cap.
    /// </summary>
    [ExpressionArgument("c", 0d, "Количество кораблей, отплавленных за сегодня")]
    [ExpressionArgument("C", 0d, "Суммарное количество отправленных кораблей")]
    [SerializeField]
    private Expression cooldown = new Expression("min( 60 + C * 60, 18000)"); // 18000 = 5hours
    /// <summary>
    /// The cooldown captured at the last send, saved as "cd".
    /// </summary>
    [NonSerialized]
    public int CurrentCooldown;

    /// <summary>
    /// Indexes line up with the vehicle's carriages: request i pays and drops its rewards at
    /// carriage i when that carriage exists.
    /// </summary>
    [NonSerialized]
    public QuestInfo[] Requests = new QuestInfo[0];

    private Coroutine waitRoutine;
    
    public TaskData RequestGenerator
    {
        get
        {
            return TaskDatabase.instance[ requestGenerator ];
        }
    }
    
    public int Cooldown
    {
        get
        {
            return cooldown.EvaluateToInt(new Expression.Arg("C", SendCount), new Expression.Arg("c", SendCountToday));
        }
    }

    /// <summary>
    /// Seconds left until NextArriveTime, clamped at 0, and 0 when no trip is set; for example,
    /// NextArriveTime 1000 at time 940 gives 60.
    /// </summary>
    public int SecondsTillArrival 
    {
        get
        {
            return NextArriveTime > 0 ? Mathf.Max(0, (int)(NextArriveTime - Clocks.time)) : 0;
        }
    }

    public bool GotRewards {
        get
        {
            return IsAllCompleted();
        }
    }

    public Train Vehicle
    {
        get;
        private set;
    }

    public event Action OnGenerate;
    public event Action< QuestInfo > OnRequestComplete;
    public event Action OnShipSend;
    public event Action OnGotReward;

    public bool IsAvailible
    {
        get
        {
            return Level <= Player.level && IsRepaired;
        }
    }

    public bool IsVehicleAvailible
    {
        get
        {
            return IsAvailible && Vehicle != null && Vehicle.available;
        }
    }

    /// <summary>
    /// Set by TakeRewards and cleared by ShipReturn, so rewards are paid at most once per trip.
    /// </summary>
    public bool IsCollected
    {
        get;
        set;
    }

    public EntityData DriverData
    {
        get; private set;
    }
    public EntityCitizen Driver
    {
        get; private set;
    }
    
	protected override void Init ()
	{
		base.Init();

        var map = GetData< ComponentMapObjectData >();
        map.IsDraggable = false;
        map.OnSelectFirst += OnSelect;

        // A null driver entry turns off the driver handling in Start and ShipReturn.
        DriverData = FilterValues.GetValue< EntityData >( EntityData, "driver", null );
	}
	
	public override void Start()
	{
		base.Start();
		
		// Removing the handler before adding it keeps a single subscription, since Deserialize
		// subscribes the same way.
		OnRepaired -= DidRepaired;
		OnRepaired += DidRepaired;
		
		if ( DriverData != null )
		{
			// Picks up a driver entity that already exists; otherwise SaveDriver catches it when
			// it is created later.
			Driver = Controller.GetEntity( DriverData ) as EntityCitizen;

			if ( Driver != null )
			{
				SaveDriver ( Driver );
			}

			EntityBase.OnEntityCreate += SaveDriver;
			EntityBase.OnEntityDestroy += RemoveDriver;
		}
	}

	protected override void InitRepairInfo()
	{
		RepairInfo = new ItemCraftData
		{
			Level = level,
			Time = time,
			Components = new List<Item>
			{
				new Item( Player.Items.Coins.id, price )
			}
		};
	}

	/// <summary>
	/// Reacts only to the destruction of the tracked driver, and removes the visibility check
	/// before forgetting it.
	/// </summary>
	private void RemoveDriver ( EntityBase _entityBase, bool _isClearing )
	{
		if ( Driver == null || Driver != _entityBase )
			return;
		
		Driver.OnThisVisibilityConfirm -= DisableDriver;
		Driver = null;
	}

	private void SaveDriver ( EntityBase _entityBase )
	{
		// Takes an entity whose data matches DriverData only while no driver is tracked; the
		// assignment inside the condition sets Driver, and a failed cast leaves it null.
		if ( _entityBase.EntityData != DriverData || Driver != null || ( Driver = _entityBase as EntityCitizen ) == null )
			return;

		Driver.OnThisVisibilityConfirm += DisableDriver;
	}

	/// <summary>
	/// Answers the driver's visibility confirmation: false while the port is unavailable or its
	/// vehicle is away, and true otherwise, including when there is no vehicle.
	/// </summary>
	private bool DisableDriver ( EntityBase _entityBase )
	{
		if ( !IsAvailible || Vehicle != null && !Vehicle.available )
			return false;
		
		return true;
	}

	private void DidRepaired()
	{
		if ( !IsRepaired || IsRepairing )
			return;
		
		// After a repair, a fresh set is generated even if the availability check would fail, each
		// new request is marked complete, and the vehicle is brought back with ShipReturn as the
		// callback.
		Generate( true );
		foreach ( QuestInfo quest in Requests )
		{
			Player.CamelcadeQuests.complete( quest );
		}
		Vehicle.SpeedUp( ShipReturn );
	}
	
	public bool OnSelect ( bool isCurrent )
	{
		// Cases in order: another selection returns true; below Level the required level is shown;
		// an unrepaired port returns true; with the vehicle present, rewards are collected if all
		// requests are complete; with the vehicle away and an arrival time passed or negative, the
		// returning text is shown; only a vehicle still on its trip returns false.
		if ( !isCurrent )
			return true;

		if ( Level > Player.level )
		{
			SoaringText.instance.Init( Level, 1f );
			return true;
		}

		if ( !IsRepaired)
			return true;

		if ( Vehicle.available )
		{
			if ( IsAllCompleted() )
				TakeRewards();
			
			return true;
		}

		if ( NextArriveTime < 0 || NextArriveTime < Clocks.time )
		{
			SoaringText.instance.Init( Language.Get( "train_back" ) );
			return true;
		}

		return false;
	}

	public bool HaveCompleteQuests()
	{
		foreach ( QuestInfo quest in Requests )
		{
			if ( quest.IsComplete )
				return true;
		}
		return false;
	}

	public event Action OnRewardTaken;

	public List< Item > GetRewardList()
	{
		// Merges the rewards of all requests without duplicate entries; TakeRewards uses this list
		// for its storage check before paying anything.
		var items = new List< Item >( Requests.Length * 2 + 1 );

		foreach ( var quest in Requests )
		{
			PlayerItems.AddItemsToListWithoutDuplicates( quest.rewards.ToItems(), items );
		}
		
		return items;
	}
	
	public bool TakeRewards()
	{
		if ( IsCollected )
			return false;
		
		var rewards = GetRewardList();
		// When storage can't hold the merged list, nothing is paid and the storage extension
		// window opens.
		if ( !Player.Items.CanAddItems(rewards, ProcessMethod.Reject ) )
		{
			UIExtendStorageInterface.Show();
			return false;
		}

		for ( int i = 0, count = Requests.Length; i < count; i++ )
		{
			var quest = Requests[ i ];
			var itemRewards = new List<Item>( quest.rewards.Count + 1 );
			itemRewards.AddRange( quest.rewards.ToItems() );

			// The rewards of request i drop from carriage i, or from the port view when there is
			// no such carriage.
			var carriage = Vehicle.Carriages.Get( i );
			Player.Items.AddItems( itemRewards, carriage != null ? carriage.gameObject : ViewGameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Drop );
		}
		
		IsCollected = true;

		OnRewardTaken.Execute();

		// With a view, the new requests appear after a 2-second delay; without one, they are
		// generated at once.
		if ( ViewObject != null )
			ViewObject.StartCoroutine( WaitAndGenerate() );
		else
		{
			// Clearing Requests first keeps Generate from force-rejecting the requests that were
			// just paid out.
			Requests = null;
			Generate( false );
		}
		
		return true;
	}

	private System.Collections.IEnumerator WaitAndGenerate()
	{
		yield return new WaitForSeconds( 2f );
		
		Requests = null;
		Generate(false);
	}

	public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
	{
		base.Destroy(_isClearing, _removeViewObject);
		
		RemoveDriver ( Driver, true );

		EntityBase.OnEntityCreate -= SaveDriver;
		EntityBase.OnEntityDestroy -= RemoveDriver;
	}

	public void ForceStart()
	{
		Vehicle.SpeedUp( ShipReturn );
	}
	
	public bool IsAllCompleted()
	{
		foreach ( QuestInfo quest in Requests )
		{
			if ( !quest.IsComplete )
				return false;
		}
		return true;
	}
	
	public void Generate( bool _forced = false )
	{
		// Unless forced, nothing happens while the port is locked or unrepaired.
		if ( !IsAvailible && !_forced )
			return;

		// Outstanding requests are rejected in the quest system before they are replaced.
		if ( Requests != null )
		{
			foreach ( QuestInfo quest in Requests )
				Player.CamelcadeQuests.forceReject( quest );
		}

		NextArriveTime = 0;
		
		var quests = Player.CamelcadeQuests.GenerateQuestMulti( RequestGenerator, BoxCount );
		Requests = new QuestInfo[ quests.Count ];
		for ( int i = 0; i < Requests.Length; i++ )
		{
			Requests[ i ] = quests[ i ];
		}

		OnGenerate.Execute();
	}
	
	public bool TryCompleteRequest ( int _index )
	{
		var request = Requests.Get( _index );
		// A missing or already complete request is refused.
		if ( request == null || request.IsComplete )
			return false;

		GameObject payObject = null;
		
		if ( Vehicle != null )
		{
			payObject = Vehicle.Carriages.Get( _index )?.gameObject;
		}
		
		// Returns true once payment is requested; the request is completed only in the Pay
		// callback, which then tries to send the ship.
		request.tasks.ToItems().Pay( StatisticTag.RECIPE, delegate
		{
			ForceCompleteRequest( _index );
		}, null, payObject);

		return true;
	}

	private void ForceCompleteRequest( int _index )
	{
		Player.CamelcadeQuests.complete( Requests[ _index ] );
		OnRequestComplete.Execute( Requests[ _index ] );
		TrySendShip();
	}

	public bool TrySendShip()
	{
		foreach ( var quest in Requests )
		{
			if ( !quest.IsComplete )
				return false;
		}
		
		return SendShip();
	}
	
	private bool SendShip()
	{
		// A trip still under way blocks a second send.
		if ( NextArriveTime > 0 && Clocks.time < NextArriveTime )
			return false;

		SendCount += 1;
		SendCountToday += 1;
		// The counts go up before the cooldown is evaluated, so the new trip uses the raised
		// counts.
		CurrentCooldown = Cooldown;
		NextArriveTime = Clocks.time + CurrentCooldown;
		
		Vehicle.ReturnTime = NextArriveTime;
		Vehicle.Send();
		
		OnShipSend.Execute();
		
		StartWaitTimer();
		
		if ( Driver != null )
		{
			ClickerObjectBase.PlayPuff( Driver.ViewObjectWorldPosition );
			// The driver leaves with the ship and is created again in ShipReturn.
			Driver.ViewObjectDestroy();
		}
		
		return true;
	}

	public bool SpeedUp()
	{
		if ( SecondsTillArrival <= 0 )
			return false;
		
		// Setting the arrival time to now ends the pending trip: the vehicle is summoned directly
		// and the poller is stopped.
		NextArriveTime = Clocks.time;
		
		if ( Vehicle != null )
		{
			Vehicle.SpeedUp( ShipReturn );
		}
		
		StopWaitTimer();

		return true;
	}

	private void StopWaitTimer()
	{
		// The coroutines run on the view object; without a view, the handle is just dropped.
		if ( waitRoutine != null && ViewObject != null )
			ViewObject.StopCoroutine( waitRoutine );
		
		waitRoutine = null;
	}

	private void StartWaitTimer()
	{
		if ( ViewObject == null )
			return;
		
		// Keeps a single poller per port.
		if ( waitRoutine != null )
			ViewObject.StopCoroutine( waitRoutine );
		
		waitRoutine = ViewObject.StartCoroutine( RWaitForTime() );
	}
	
	private System.Collections.IEnumerator RWaitForTime()
	{
		// Skips one frame, then checks the arrival time once per second with a reused wait object.
		yield return null;
		
		var waiter = new WaitForSeconds( 1 );
		while ( Clocks.time < NextArriveTime )
		{
			yield return waiter;
		}

		waitRoutine = null;
		Vehicle.Summon(ShipReturn);
	}

	protected override GameObject ViewObjectInstantiate( EntityData _entity )
	{
		var obj = base.ViewObjectInstantiate( _entity );
		// Searches inactive children too, so Vehicle is set even when the train is hidden.
		Vehicle = obj.GetComponentInChildren< Train >( true );
		return obj;
	}

	protected override void OnViewEnable()
	{
		base.OnViewEnable();
		
		if ( IsAvailible )
		{
			// An arrival time already passed, including 0, summons the vehicle at once; otherwise
			// the poller waits for it.
			if ( Clocks.time > NextArriveTime )
			{
				Vehicle.SpeedUp( ShipReturn );
			}
			else
			{
				StartWaitTimer();
			}
		}
	}

	public event Action OnShipReturn;
    
	public void ShipReturn()
	{
		IsCollected = false;
		if ( OnShipReturn != null )
			OnShipReturn.Execute();
		
		// A missing driver is created from DriverData, so a driver appears on each return.
		if ( Driver == null && DriverData != null )
		{
			Driver = (EntityCitizen) EntityBase.Create( DriverData, Vector3.zero, null, Controller );
		}
		
		if ( Driver != null )
		{
			Driver.ViewObjectCreate( Vehicle.transform.position + new Vector3( -1, 0, 1 ) );

			Driver.PlayHello( "Hello" );
			
			ClickerObjectBase.PlayPuff( Driver.ViewObjectWorldPosition );
		}
	}

	protected override void OnViewDisable()
	{
		// The vehicle and the poller belong to the view, so both are dropped with it.
		Vehicle = null;
		StopWaitTimer();
	}

	public override JsonObject Serialize()
	{
		var data = ( base.Serialize() ?? new JsonObject() );

		var requests = new JsonArray( Requests.Length );
		foreach ( var request in Requests )
			requests.Add( request.Serialize() );
		
		data[ "rew" ] = requests;
		data[ "s" ] = SendCount;

		// The daily count is skipped while Player.IsDateChangedNow holds, so it loads back as the
		// default 0.
		if ( !Player.IsDateChangedNow )
			data[ "st" ] = SendCountToday;
		
		if ( NextArriveTime > 0 )
			data[ "a" ] = NextArriveTime;
		
		if ( CurrentCooldown > 0 )
			data[ "cd" ] = CurrentCooldown;

		return data;
	}

	public override void Deserialize( JsonObject _data )
	{
		base.Deserialize( _data );
		
		NextArriveTime = JSONHelper.Get( _data, "a", 0L );
		CurrentCooldown = JSONHelper.Get( _data, "cd", 0 );
		this.SendCount = JSONHelper.Get( _data, "s", 0 );
		// Also reset to 0 when Player.IsDateChanged holds, so SendCountToday covers a single date.
		this.SendCountToday = Player.IsDateChanged ? 0 : JSONHelper.Get( _data, "st", 0 );

		var requestsData = JSONHelper.Get< JsonArray >( _data, "rew" );
		if ( requestsData != null )
		{
			// Saved requests are loaded at their original indexes and registered again with the
			// quest system.
			Requests = new QuestInfo[ requestsData.Count ];
			for ( int i = requestsData.Count - 1; i >= 0; i-- )
			{
				var quest = Player.CamelcadeQuests.LoadQuest( (JsonObject) requestsData[ i ] );
				Requests[ i ] = quest;
				Player.CamelcadeQuests.AddQuest( quest );
			}
		}
		else
		{
			// Without saved requests, a fresh set is generated even if the port is not yet
			// available.
			Requests = new QuestInfo[ BoxCount ];
			Generate( true );
		}

		OnRepaired -= DidRepaired;
		OnRepaired += DidRepaired;
	}

	public Mimenia.SDK.Plugins.PushNotifications.Message[] PushMessage()
	{
		// Gives one notification for the remaining trip time, and none when no trip is pending.
		var seconds = SecondsTillArrival;
		if ( SecondsTillArrival > 0 )
		{
			var msg = new Mimenia.SDK.Plugins.PushNotifications.Message( "port", seconds, "NOTIF_PORT" );
			return new [] { msg };
		}

		return null;
	}
}
