/*
 * Opens for a producer in one of three modes chosen from its state: Timer when it is working,
 * Collect when it is ready, and BeginJob otherwise. SetTargets picks the group a swipe can reach,
 * and SetUIInfo tells the base window to show a progress bar, a harvest sprite or the recipe list.
 * DragHandle collects from, or starts jobs on, each group member the pointer passes over, queueing
 * those that cannot start for a paid start at drag end.
 */
using UnityEngine;
using Mimenia.SDK;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Debug = UnityEngine.Debug;

public class UIProduceInterface : UIFeedBase {
	public enum Mode {
		Timer,
		Collect,
		BeginJob
	}
	protected Mode mode;
	protected ItemData producing;

	/// <summary>
	/// An idle house starts its job at once and gets null targets, so Init closes. Collect groups
	/// every producer sharing the clicked one's CollectorImage; BeginJob groups the same category,
	/// or for farms those with the same IsAnimal. The clicked entity is moved to index 0 to stay
	/// the primary target.
	/// </summary>
	protected override void SetTargets(EntityBase _entity) {
		var prod = _entity as EntityProducer;
		if (prod.IsWorking()) {
			mode = Mode.Timer;
		}
		else {
			mode = prod.IsReady() ? Mode.Collect : Mode.BeginJob;
		}
		if (mode == Mode.BeginJob && _entity.EntityData.Category == EntityCategory.House) {
			(_entity as EntityHouse).StartJob();
			targets = null;
			return;
		}
		List<EntityBase> found;
		switch (mode) {
			case Mode.Collect:
				var collectorImage = _entity.GetSettings<ComponentJobQueueSettings>().CollectorImage;
				found = _entity.Player.Entities.GetEntities(typeof(EntityProducer));
				for (int i = found.Count - 1; i >= 0; --i) {
					var settings = found[i].GetSettings<ComponentJobQueueSettings>();
					if (settings == null || settings.CollectorImage != collectorImage) {
						found.RemoveAt(i);
					}
				}
				break;
			case Mode.BeginJob:
				found = _entity.EntityData.Category != EntityCategory.Farm
					? _entity.Player.Entities.GetEntities(_entity.EntityData.Category)
					: _entity.Player.Entities.GetEntities(e => {
						var ef = e as EntityFarm;
						return ef != null && (e.EntityData.Category == EntityCategory.Farm && ef.IsAnimal ==
							((EntityFarm) _entity).IsAnimal);
					});
				break;
			default:
				target = _entity;
				return;
		}
		found.Remove(_entity);
		found.Insert(0, _entity);
		targets = found.ToArray();
	}

	protected override void SetUIInfo(ref FeedUIResult _info) {
		switch (mode) {
			case Mode.Timer:
				_info.ProgressbarTarget = targetJob;
				break;
			case Mode.Collect:
				_info.HarvestSprite = targetJob.Settings.CollectorImage;
				break;
			case Mode.BeginJob:
				// An empty recipe list leaves the result empty, so UpdateUI closes; otherwise the
				// first recipe's item is the default for a drag.
				var recs = targetJob.Settings.RecipeList;
				if (recs.Count > 0) {
					_info.Receipes = recs;
					producing = recs[0].Item.Data;
				}
				break;
		}
		ShowPanel();
	}

	protected override bool DragHandle(GameObject _mouseObject, int receipeId) {
		EntityView view;
		// A hit on a farm barn counts as its owner's view, but only when the owner is one of the
		// targets.
		var farmBarn = _mouseObject.GetComponent<FarmBarnAnimator>();
		if (farmBarn != null) {
			if (targets.IndexOf(farmBarn.Owner.View.Entity as EntityProducer) < 0) return false;
			farmBarn.MouseEnter(mode == Mode.BeginJob);
			view = farmBarn.Owner.View;
		}
		else {
			view = _mouseObject.GetComponent<EntityView>();
		}
		if (view == null) return false;
		var prod = view.Entity as EntityProducer;
		// Entities outside the group or already handled in this drag are ignored.
		if (prod == null || targets.IndexOf(prod) < 0 || IsInCollectedItem(prod)) return false;
		switch (this.mode) {
			case Mode.Collect:
				if (prod.IsReady() && prod.TryCollect()) {
					HidePanelAndItems();
					AddInCollectedItem(prod);
					return true;
				}
				break;
			case Mode.BeginJob:
				if (prod.IsIdle()) {
					// Special factories accept only the building the window was opened for. The
					// panel is hidden only for a building that takes the drag.
					if (target.EntityData.Category == EntityCategory.SpechialFactory && prod != target) return false;

					// A receipeId of -1 keeps the previously chosen item.
					if (receipeId != -1) producing = ItemDatabase.instance[receipeId];
					// A building of the group without the dragged recipe is passed over.
					if (!prod.jobs.Settings.GotRecipe(producing)) return false;
					HidePanelAndItems();

					// A building that cannot start now is queued and started after the combined
					// payment in ReciepeDragEnd.
					if (prod.CanStart(prod.jobs.Settings.GetRecipe(producing))) prod.StartJob(producing);
					else StartQueueAdd(prod, producing.icon);
					return true;
				}
				break;
		}
		return false;
	}
}
