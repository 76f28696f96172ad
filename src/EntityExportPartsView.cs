/*
 * Plays the port's animations in response to its events: Refresh shows "on" only while the port is
 * available and its vehicle is away, and shows a waiting chest while the vehicle is present with
 * all requests complete. Taking rewards plays "collect", and the handlers are removed on destroy.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityExportPartsView : MonoBehaviour, IEntityView
{
	public Animator Anim;
	public Animator Chest;

	private EntityExportParts owner;
	
	public void Init( EntityBase _base, EntityData _data )
	{
		owner = _base as EntityExportParts;
		if ( owner == null )
			return;
		
		owner.OnShipSend += Refresh;
		owner.OnShipReturn += Refresh;
		owner.OnRewardTaken += TakeReward;
		
		Refresh();
	}

	private void OnDestroy()
	{
		if ( owner == null )
			return;
			
		owner.OnShipSend -= Refresh;
		owner.OnShipReturn -= Refresh;
		owner.OnRewardTaken -= TakeReward;
		owner = null;
	}

	private void TakeReward()
	{
		Chest.Play("collect");
	}

	private void Refresh()
	{
		Anim.Play(owner.IsAvailible == false || owner.Vehicle == null || owner.Vehicle.available ? "off" : "on");
		Chest.Play( owner.IsVehicleAvailible && owner.GotRewards ? "wait" : "off" );
	}
}
