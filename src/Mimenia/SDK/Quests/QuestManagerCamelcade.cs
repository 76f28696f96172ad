/*
 * Generates camelcade quests in batches and targets them at the export parts entity.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
    public class QuestManagerCamelcade: QuestManagerBasic
    {
	    public const string NameShort = "camelq";
		public const string NameFull = "CamelcadeQuests";

        public override string GetNameShort()
        {
            return NameShort;
        }

        public override string GetNameFull()
        {
            return NameFull;
        }

        public override QuestType GetQuestType()
        {
            return QuestType.Camelcade;
        }

        /// <summary>
        /// Fills a batch up to _taskCount. Each pass takes a premade quest if GetPremade finds one
        /// and marks it Premade; otherwise it takes as many quests as still fit from
        /// _genData.GenerateMulti. Every quest is also added to ActiveQuests.
        /// </summary>
        public List<QuestInfo> GenerateQuestMulti(TaskData _genData, int _taskCount = 3)
        {
            var result = new List<QuestInfo>(_taskCount);

            while (result.Count < _taskCount)
            {
                var premade = GetPremade(_genData);
                if (premade != null)
                {
                    premade.complex = QuestComplexity.Premade;
                    result.Add(premade);
                    ActiveQuests.Add(premade);
                }
                else
                {
                    // Returns null when no premade is found and there is no generator; quests
                    // added in earlier passes stay in ActiveQuests.
                    if (_genData == null)
                    {
                        Debug.LogError("TaskData is null! Can't genereate a quest.");
                        return null;
                    }

                    foreach (var quest in _genData.GenerateMulti(null))
                    {
                        if (result.Count >= _taskCount)
                            break;
                        result.Add(quest);
                        ActiveQuests.Add(quest);
                    }
                }
            }
            
            return result;
        }

        public override EntityBase GetTarget(QuestInfo _quest = null)
        {
            return Player.Entities.GetEntity<EntityExportParts>();
        }
    }
}
