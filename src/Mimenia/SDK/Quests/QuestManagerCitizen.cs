/*
 * Quests handed out by citizens, with level-based formulas for the wait between quests and the
 * festival requirement, and a rule for which citizen receives a quest.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;
using Mimenia.SDK.Plugins;

namespace Mimenia.SDK.Quests
{
    public class QuestManagerCitizen : QuestManagerBasic
    {
	    public const string NameShort = "cq";
		public const string NameFull = "CitizenQuests";

        /// <summary>
        /// L is the player level; with the default formula, level 10 gives 60 + 50 = 110.
        /// </summary>
        [Tooltip("Время ожидания между генерацией квестов для мобов"), ExpressionArgument("L", 1, "Уровень игрока.")]
        public Expression QuestWaitTime = new Expression("60 + L * 5");

        [Tooltip("Количество квестов, которые попросит Элвис перед запуском фестиваля"), ExpressionArgument("L", 1, "Уровень игрока.")]
        public Expression ElvisFestRequirement = new Expression("5 + L");
        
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
            return QuestType.Citizen;
        }

        /// <summary>
        /// Prefers the citizen already holding _quest, then a random citizen waiting for a quest,
        /// then any random citizen.
        /// </summary>
        public override EntityBase GetTarget(QuestInfo _quest = null)
        {
            List<EntityCitizen> targets = Player.Current.Entities.GetEntities<EntityCitizen>();
            if (_quest != null)
                foreach (EntityCitizen target in targets)
                    if (target.Quest == _quest)
                        return target;
            targets.RemoveAll(t => !t.IsWaitingForQuest);
            if (targets.Count > 0)
                return targets.GetRandom();
            // Fetched again because RemoveAll has already filtered the targets list.
            return Player.Current.Entities.GetEntities<EntityCitizen>().GetRandom();
        }
    }
}
