/*
 * Runs a town customer that takes a generated quest, walks to one of a limited number of quest
 * spots, and leaves when the quest is sold, rejected or dismissed by a click. A static list shared
 * by all customers holds the occupied spots. A departure through CompleteQuest frees a spot and
 * offers it to the other customers through TrySendToQuest. When a quest ends, a deadline is stored
 * in nextTimer, and a coroutine on the Controller calls TakeQuest once that deadline passes. The
 * held quest and the deadline are written by Serialize and restored by Deserialize.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Представляет клиента, ожидающего получения товара
/// </summary>
[RequireComponent( typeof (ComponentMapObject), typeof (ComponentFilter) )]
public class EntityCustomer : EntityBase
{
	/// <summary>
	/// Caps CurrentCustomers: once both spots are taken, further customers keep walking until a
	/// spot is freed.
	/// </summary>
	private const byte MaxCustomers = 2;
	
	/// <summary>
	/// Shared by all customers; a customer holds a spot from being sent to the quest path until
	/// CompleteQuest runs or its view is disabled.
	/// </summary>
	private static readonly List< EntityCustomer > CurrentCustomers = new List< EntityCustomer >();

	public static event Action< EntityCustomer, QuestInfo > OnGlobalSold;
	public static event Action< EntityCustomer, QuestInfo > OnGlobalRejected;
	public static event Action< EntityCustomer > OnGlobalArrived;

	[CanBeNull]
	public QuestInfo Quest;
	/// <summary>
	/// Raised from OnStop on every stop while a quest and a view exist, so the reminder can repeat.
	/// </summary>
	public static Action< EntityCustomer, QuestInfo > OnQuestRemind;

	public event Action< EntityCustomer, QuestInfo > OnSold;
	public event Action< EntityCustomer, QuestInfo > OnRejected;
	public event Action< EntityCustomer > OnArrived;

	public int ShowLevel
	{
		get;
		private set;
	}
	
	public int QuestLevel
	{
		get;
		private set;
	}

	/// <summary>
	/// t = min(1, level / 18) drives the easing between 10 and 120, and the result is rounded to
	/// ushort; level 9 gives t = 0.5, and every level from 18 up gives t = 1 and so the same wait.
	/// </summary>
	public ushort GetQuestWaitTime ( int _level )
	{
		return Convert.ToUInt16( Math.Round( Easing.easeInOutExpo( 10f, 120f, Math.Min( 1f, _level / 18f ) ) ) );
	}
	
	private ushort QuestWaitTime
	{
		get
		{
			return GetQuestWaitTime( Player.level );
		}
	}

	public bool IsWaitingForQuest
	{
		get
		{
			return Quest != null && !isMoving && CurrentCustomers.Contains( this );
		}
	}
	
	private UnitPath walkPath;
	private UnitPath questPath;
	private TaskData generator;

	/// <summary>
	/// Deadline on the Clocks.time scale before a new quest is taken; 0 tells StartTimer to set a
	/// fresh one.
	/// </summary>
	private long nextTimer;
	private TownUnit unit;
	private bool isMoving;
	private Coroutine timer;
	
	private ComponentMapObjectData map;
	
	protected override void Init()
	{
		base.Init();
		
		map = GetData<ComponentMapObjectData>();
		
		var filter = GetSettings< ComponentFilterSettings >();
		var database = filter.GetValue<FilterDatabaseLocalData>();
		if ( database == null )
		{
			Debug.LogError("EntityCustomer must have filter of type FilterDatabase");
			generator = null;
		}
		else
		{
			generator = database.Entry as TaskData;
		}

		ShowLevel = FilterValues.GetValue< int >( EntityData, "ShowLevel", 0 );
		// QuestLevel never falls below ShowLevel; for example, ShowLevel 5 with QuestLevel 3
		// yields 5.
		QuestLevel = Mathf.Max( ShowLevel, FilterValues.GetValue< int >( EntityData, "QuestLevel", 0 ) );
		
		Player.OnLevelUp += OnLevelUp;
	}

	private void OnLevelUp( Player _player )
	{
		ViewObjectCreate();
		TrySendToQuest();
	}

	public override void Start()
	{
		base.Start();
		
		TakeQuest();
	}

	public bool TryCompleteQuest()
	{
		if ( Quest == null || !Controller.Player.CitizenQuests.complete( Quest ) )
			return false;

		// Captured because CompleteQuest sets Quest to null before the events are raised.
		var quest = Quest;
		TakeReward();
		CompleteQuest();
		
		OnGlobalSold.Execute( this, quest );
		OnSold.Execute( this, quest );
		
		return true;
	}

	private void TakeReward()
	{
		var rewards = new List<Item>();
		foreach ( QuestReward reward in Quest.rewards )
		{
			if ( reward.type == QuestRewardType.Items )
				rewards.Add( new Item( reward.itemID, reward.itemCount ) );
		}
		
		Player.Current.Items.AddItems( rewards, ViewGameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Normal );
	}
	
	public bool TryRejectQuest()
	{
		if ( Quest == null )
			return false;
		
		var quest = Quest;
		Controller.Player.CitizenQuests.forceReject( Quest );
		CompleteQuest();
		
		OnGlobalRejected.Execute( this, quest );
		OnRejected.Execute( this, quest );
		
		return true;
	}

	private void TakeQuest ()
	{
		if ( Quest != null || nextTimer > Clocks.time )
			return;

		Quest = Player.Current.CitizenQuests.GenerateQuest( generator );
		Debug.Log("Taken new quest: " + Quest );
		
		// TrySendToQuest still refuses when there is no view, so a customer without a view waits
		// for a later attempt such as OnViewEnable.
		TrySendToQuest( ViewObject == null );
	}

	private void CompleteQuest()
	{
		// Resetting nextTimer makes StartTimer compute a fresh deadline instead of reusing an old
		// one.
		Quest = null;
		nextTimer = 0;
		
		StartTimer();
		// The spot is freed before the loop so other customers can claim it; they fill free spots
		// in enumeration order until MaxCustomers is reached.
		CurrentCustomers.Remove( this );
		
		unit.MoveAround( walkPath, walkPath.GetFirst() );
		isMoving = false;
		
		foreach ( EntityCustomer customer in Controller.GetEntities< EntityCustomer >() )
		{
			if ( customer == this )
				continue;
			
			customer.TrySendToQuest();
		}
	}
	
	private bool TrySendToQuest( bool _instant = false )
	{
		if ( Player.level < QuestLevel || ViewObject == null || Quest == null || CurrentCustomers.Count >= MaxCustomers || CurrentCustomers.Contains( this ) )
			return false;

		if ( !_instant )
		{
			unit.MoveAround( questPath );
			isMoving = true;
		}
		else
		{
			var nodeData = questPath.GetRandom();
			ViewObjectPosition = nodeData.Point.GetRandomPoint();
			
			unit.MoveAround( questPath, nodeData.Point );
			isMoving = false;
			
			map.IsClickableReset(this);
			
			OnGlobalArrived.Execute( this );
			OnArrived.Execute( this );
		}
		
		// The spot is reserved on departure, so a customer still walking already counts toward
		// MaxCustomers.
		CurrentCustomers.Add(this);
		return true;
	}
	
	public void SetPath ( UnitPath _questPath, UnitPath _walkPath )
	{
		walkPath = _walkPath;
		questPath = _questPath;
	}

	protected bool OnClick(bool _isOwner )
	{
		// Dismisses an arrived customer through CompleteQuest only: there is no reward and no sold
		// or rejected event, and the quest system is not told.
		if ( !IsWaitingForQuest )
			return false;

		CompleteQuest();
		
		return true;
	}
	
	protected void OnStop ( Unit _unit )
	{
		if ( isMoving )
		{
			isMoving = false;
			
			map.IsClickableReset(this);
			
			OnGlobalArrived.Execute( this );
			OnArrived.Execute( this );
		}
		
		// remind about the unsold goods
		if ( Quest != null && OnQuestRemind != null && ViewObject != null )
			OnQuestRemind( this, Quest );
	}

	private void StartTimer()
	{
		// A positive deadline, such as one loaded in Deserialize, is kept.
		if (nextTimer <= 0)
			nextTimer = Clocks.time + QuestWaitTime;
		
		map.IsClickableSet( this, false );

		// A running coroutine is left alone, so only one TakeQuest timer exists at a time.
		if ( timer != null )
			return;
		
		timer = Controller.StartCoroutine( doTimer() );
	}
	
	private System.Collections.IEnumerator doTimer()
	{
		if ( nextTimer > Clocks.time )
		{
			yield return new WaitForSeconds( nextTimer - Clocks.time );
		}
		else
		{
			// A deadline already reached still waits a frame: StartTimer stores the handle after
			// this first step, and it is cleared below.
			yield return null;
		}

		TakeQuest();
		nextTimer = 0;
		timer = null;
	}
	
	protected override GameObject ViewObjectInstantiate ( EntityData _entity )
	{
		// No view is made below ShowLevel; OnLevelUp tries to create it again.
		if ( Player.level < ShowLevel )
			return null;
		
		unit = Unit.Create< TownUnit >( _entity.prefab );
		unit.OnStop += OnStop;

		return unit.gameObject;
	}
	
	public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
	{
		if ( timer != null )
		{
			Controller.StopCoroutine( timer );
		}

		Player.OnLevelUp -= OnLevelUp;
		
		base.Destroy(_isClearing, _removeViewObject);
	}

	protected override void OnViewEnable()
	{
		base.OnViewEnable();
		
		// Without a spot, the customer becomes unclickable and wanders from a random walk node; a
		// node without a point leaves the view where it is.
		if ( !TrySendToQuest( true ) && walkPath != null )
		{
			map.IsClickableSet( this, false );
			
			var node = walkPath.GetRandom();
			if ( node.Point != null )
			{
				ViewObjectPosition = node.Point.GetRandomPoint();
				unit.MoveAround( walkPath, node.Point );
			}
		}

		ViewObject.GetComponent< MapObject >().Draggable = false;
	}

	protected override void OnViewDisable()
	{
		base.OnViewDisable();

		CurrentCustomers.Remove( this );
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		
		var questData = JSONHelper.Get< JsonObject >( _data, "qst" );
		if ( questData != null )
		{
			Quest = Player.CitizenQuests.LoadQuest( questData );
			Debug.Log ( "Loaded quest: " + Quest );
		}
		
		// Without a saved "nxt" the deadline is the current time, so doTimer calls TakeQuest after
		// one frame.
		nextTimer = JSONHelper.Get( _data, "nxt", Clocks.time );
		StartTimer();
	}

	public override JsonObject Serialize()
	{
		var data = base.Serialize();

		if ( Quest != null )
			data[ "qst" ] = Quest.Serialize();
			
		// A deadline that has passed is not written, and it reloads as the current time.
		if ( nextTimer >= Clocks.time )
			data[ "nxt" ] = nextTimer;
		
		return data;
	}
}
