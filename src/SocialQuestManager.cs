using System;
using System.Collections.Generic;
using galrerel;

/// <summary>
/// Counts the game events that social quests ask for (solve a quest, buy a sheep, plant a
/// seedling, buy an item or a deco item). A quest taken on with AcceptQuest is completed when its
/// event has happened the asked number of times after that; QuestCompleted then tells the quest's
/// balloon.
/// </summary>
public static class SocialQuestManager
{
	public abstract class QuestEvent
	{
		public abstract string EventIdentifier { get; }
	}

	public class SolveAQuestEvent : QuestEvent
	{
		public override string EventIdentifier { get { return "SOLVE_A_QUEST"; } }
	}

	public class PurchaseASheepEvent : QuestEvent
	{
		public override string EventIdentifier { get { return "PURCHASE_A_SHEEP"; } }
	}

	public class PlantASeedlingEvent : QuestEvent
	{
		public override string EventIdentifier { get { return "PLANT_A_SEEDLING"; } }
	}

	public class PurchaseADecoItemEvent : QuestEvent
	{
		public override string EventIdentifier { get { return "PURCHASE_A_DECO_ITEM"; } }
	}

	public class PurchaseAItemEvent : QuestEvent
	{
		public override string EventIdentifier { get { return "PURCHASE_A_ITEM"; } }
	}

	private class OpenQuest
	{
		public SocialGamingManager.Quest quest;
		public string eventIdentifier;
		public int remaining;
	}

	public static event Action<SocialGamingManager.Quest> QuestCompleted;

	private static readonly List<OpenQuest> sOpenQuests = new List<OpenQuest>();

	/// <summary>
	/// Takes a quest on: it completes after the event has happened count times.
	/// </summary>
	public static void AcceptQuest(SocialGamingManager.Quest quest, QuestEvent questEvent, int count)
	{
		sOpenQuests.Add(new OpenQuest { quest = quest, eventIdentifier = questEvent.EventIdentifier, remaining = Math.Max(1, count) });
	}

	public static void CallEvent(QuestEvent questEvent)
	{
		string identifier = questEvent.EventIdentifier;
		// Backwards, since completed quests are removed.
		for (int i = sOpenQuests.Count - 1; i >= 0; i--)
		{
			OpenQuest open = sOpenQuests[i];
			if (open.eventIdentifier != identifier)
			{
				continue;
			}
			open.remaining--;
			if (open.remaining <= 0)
			{
				sOpenQuests.RemoveAt(i);
				GoogleAnalyticsHandler.LogEvent("SOCIAL_QUEST", "COMPLETED_" + open.quest.QuestIdentifier, 1);
				if (QuestCompleted != null)
				{
					QuestCompleted(open.quest);
				}
			}
		}
	}
}
