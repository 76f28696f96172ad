using Mimenia.SDK.Entities;
using UnityEngine;

// The stall of the tourist zone: its customers queue on its quest path and stroll its walk path. Each customer gets
// both as it is made (EntityCustomer.SetPath), as the stall's scene references hand them in the game.
public class CustomerStall : MonoBehaviour
{
	public UnitPath QuestPath = new UnitPath();
	public UnitPath WalkPath = new UnitPath();

	private void Awake()
	{
		EntityBase.OnEntityCreate -= Hand;
		EntityBase.OnEntityCreate += Hand;
	}

	private void OnDestroy()
	{
		EntityBase.OnEntityCreate -= Hand;
	}

	private void Hand(EntityBase _entity)
	{
		var customer = _entity as EntityCustomer;
		if (customer != null)
			customer.SetPath(QuestPath, WalkPath);
	}
}
