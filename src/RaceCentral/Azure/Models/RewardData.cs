/*
 * A reward with an id, a list of cards, and coin, league point, experience and ticket amounts.
 * Each card pairs a reward type with an amount.
 */
using System;
using System.Collections.Generic;

namespace RaceCentral.Azure.Models
{
	public class RewardData
	{
		public RewardData () { }

		public string RewardId { get; set; }
		public List<CardData> Cards { get; set; }
		public int Coins { get; set; }
		public int LeaguePoints { get; set; }
		public int Experience { get; set; }
		public int Tickets { get; set; }
	}

	public class CardData
	{
		public CardData() { }

		public LevelRewardType Type { get; set; }
		public int Amount { get; set; }
	}
}
