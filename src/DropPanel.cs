/*
 * Fills a list with one clickable row per drop of a job queue. Clicking any row collects from a
 * producer entity or claims all drops otherwise, then rebuilds the list from the same queue data
 * and closes the production window.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine.UI;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;

public class DropPanel : MonoBehaviour
{
	public GUIList DropItemsList;

	public void Init(ComponentJobQueueData jobData)
	{
		DropItemsList.Clear(0);

		if (jobData.GotDrop())
		{
			EntityDrop[] drops = jobData.GetDrop();
			int j = 0;

			// Row index j follows the drop order, so row j shows drops[j].
			foreach (EntityDrop drop in drops)
			{
				((DropPanelItem)DropItemsList.getElement(j, true)).Init(drop.ID, drop.Count, () =>
                {
                    if (jobData.Entity is EntityProducer)
                        (jobData.Entity as EntityProducer).TryCollect();
                    else
                        jobData.ClaimDropAll(true, null, DisplayType.Normal);
                   
					Init(jobData);
					GUIManager.Instance.GetWindow<UIProduceInterface>().Close();
				});
				j++;
			}
		}
	}
}
