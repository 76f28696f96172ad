using System;
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	// The tent over a building being repaired: sized to the building, with a ribbon once the work is done.
	// The last tap on the finished tent (ITent.OnFinalClick) opens it: after OpenTime the building is built
	// and the tent goes away.
	public class TentGenerator : MonoBehaviour, IEntityView
	{
		public interface ITent
		{
			event Action OnFinalClick;

			void Build();
		}

		public Transform Tent;
		public GameObject Ribbon;
		public float OpenTime = 0.5f;

		private ITent owner;
		private Vector3 size = Vector3.one;

		public bool RibbonVisible
		{
			get { return Ribbon != null && Ribbon.activeSelf; }
			set
			{
				if (Ribbon != null)
					Ribbon.SetActive(value);
			}
		}

		public Vector3 Size
		{
			get { return size; }
			set
			{
				size = value;
				if (Tent != null)
					Tent.localScale = value;
			}
		}

		public void Init(EntityBase _entity, EntityData _data)
		{
			if (owner != null)
				owner.OnFinalClick -= Open;
			owner = _entity as ITent;
			if (owner != null)
				owner.OnFinalClick += Open;
		}

		private void Open()
		{
			owner.OnFinalClick -= Open;
			RibbonVisible = false;
			if (isActiveAndEnabled)
				StartCoroutine(Opening(owner));
			else
				Finish(owner);
		}

		private IEnumerator Opening(ITent _tent)
		{
			yield return new WaitForSeconds(OpenTime);
			Finish(_tent);
		}

		private void Finish(ITent _tent)
		{
			owner = null;
			_tent.Build();
			Destroy(gameObject);
		}

		private void OnDestroy()
		{
			if (owner != null)
				owner.OnFinalClick -= Open;
		}
	}
}
