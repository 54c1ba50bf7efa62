/*
 * Turns the dungeon rewards a battle reported into items grouped by round and by mob index, and
 * answers lookups and totals over them. Init or PVPInit must run first: they build parsedData from
 * one reward entry per mob, then CharPieceInit appends character-piece drops from the round_mob
 * strings. The query methods only read parsedData, and GetGoldConstantAndPercent sums the flat
 * gold and jackpot bonuses over rounds below 100.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace MELNERIO
{
	public class DGWGameRewardManager
	{
		public class Item
		{
			public BaseData.PvEDungeon.EREWARD Type = BaseData.PvEDungeon.EREWARD.UNDEFINED;
			public int Kind = 0;
			public float Amount = 0;
			
			/// <summary>
			/// Builds an image name from the prefix table indexed by the enum's integer value;
			/// jackpots append the bonus as a percentage (Amount 1.5 gives 50), diamonds and
			/// undefined append nothing, and other types append Amount.
			/// </summary>
			public string GetImgPrefix() {
				string prefix = BaseData.PvEDungeon.RewardImagePrefixes[(int) Type];
				
				if(Type == BaseData.PvEDungeon.EREWARD.GOLD_JACKPOT) {
					prefix += ((Amount - 1) * 100).ToString();
				} else if(Type != BaseData.PvEDungeon.EREWARD.UNDEFINED && Type != BaseData.PvEDungeon.EREWARD.DIAMOND) {
					prefix += Amount.ToString();
				}
				return prefix;
			}
		}
		
		/// <summary>
		/// Set only by PVPInit; CharPieceInit reads it in arena mode.
		/// </summary>
		SelfInfo.CharDeck enemyDeck;
		private string[] gainedCharPiece;
		private BaseData.PvEDungeon.Key selectedDungeonKey;

		// map of round numbers to a map of mob indices to list of items each mob dropped
		private Dictionary<int, Dictionary<int, List<Item>>> parsedData = null;


		public void Init(Dictionary<int, Dictionary<int, ArrayList>> gainedPvERoundRewards, string[] gainedCharPiece, BaseData.PvEDungeon.Key selectedDungeonKey, bool isFake = false) {
			this.gainedCharPiece = gainedCharPiece;
			this.selectedDungeonKey = selectedDungeonKey;

			parsedData = new Dictionary<int, Dictionary<int, List<Item>>>();
			// A fake init leaves parsedData empty and skips the character pieces, so every lookup
			// finds nothing.
			if (isFake) return;
			
			if(gainedPvERoundRewards != null) {
				IDictionaryEnumerator roundsEnumerator = (IDictionaryEnumerator)gainedPvERoundRewards.GetEnumerator();
				
				while(roundsEnumerator.MoveNext()) {
					int round = (int) roundsEnumerator.Key;
					Dictionary<int, List<Item>> round_item_list = new Dictionary<int, List<Item>>();
					Dictionary<int, ArrayList> mobs = (Dictionary<int, ArrayList>) roundsEnumerator.Value;
					IDictionaryEnumerator mobsEnumerator = ((IDictionaryEnumerator)mobs.GetEnumerator());
					
					while(mobsEnumerator.MoveNext()) {
						int mob = (int) mobsEnumerator.Key;
						ArrayList rewardList = (ArrayList) mobsEnumerator.Value;
						List<Item> mob_item_list = new List<Item>();
						
						// Each mob gets exactly one item from its ArrayList: element 0 is the
						// reward type as an int and element 1 a float that is the Amount for
						// currency types or the Kind for item types; any other type keeps the
						// defaults.
						Item drop = new Item();
						drop.Type = (BaseData.PvEDungeon.EREWARD) (int) rewardList[0];
						switch(drop.Type) {
						case BaseData.PvEDungeon.EREWARD.GOLD:
						case BaseData.PvEDungeon.EREWARD.GOLD_JACKPOT:
						case BaseData.PvEDungeon.EREWARD.DIAMOND:
						case BaseData.PvEDungeon.EREWARD.GLORIOUS_PIECE:
							drop.Amount = (float) rewardList[1];
							break;
						case BaseData.PvEDungeon.EREWARD.CUBIC_ENERGY:
						case BaseData.PvEDungeon.EREWARD.EQUIPMENT:
						case BaseData.PvEDungeon.EREWARD.EQUIP_RECIPE:
						case BaseData.PvEDungeon.EREWARD.ENCHANT_STONE:
						case BaseData.PvEDungeon.EREWARD.ENCHANT_SCROLL:
						case BaseData.PvEDungeon.EREWARD.CHARACTER_PIECE:
							// The value is unboxed as float, which must match its boxed type, and
							// then truncated to int.
							drop.Kind = (int) (float) rewardList[1];
							break;
						}
						mob_item_list.Add(drop);
						round_item_list.Add(mob, mob_item_list);
					}
					parsedData.Add(round, round_item_list);
				}
			}
			CharPieceInit();

		}


		public void PVPInit(Dictionary<int, Dictionary<int, ArrayList>> gainedPvERoundRewards, string[] gainedCharPiece, BaseData.PvEDungeon.Key selectedDungeonKey, SelfInfo.CharDeck enemyDeck) {
			this.enemyDeck = enemyDeck;
			// enemyDeck is stored before Init because Init ends in CharPieceInit, which reads it
			// in arena mode.
			Init(gainedPvERoundRewards, gainedCharPiece, selectedDungeonKey);
		}


		private void CharPieceInit() {
			if(gainedCharPiece == null) return;
			
			for(int i = 0; i < gainedCharPiece.Length; ++i) {
				// Each entry is "round_mob": "3_1" gives round 3 and mob 1; missing round and mob
				// containers are created before the drop is added.
				string[] data = gainedCharPiece[i].Split('_');
				int round = System.Convert.ToInt32(data[0]);
				int mob = System.Convert.ToInt32(data[1]);
				
				Dictionary<int, List<Item>> round_item_list = null;
				if(parsedData.ContainsKey(round))
					round_item_list = parsedData[round];
				
				else {
					round_item_list = new Dictionary<int, List<Item>>();
					parsedData.Add(round, round_item_list);
				}
				
				List<Item> item_list = null;
				if (round_item_list.ContainsKey(mob)) {
					item_list = round_item_list[mob];
				} else {
					item_list = new List<Item>();
					round_item_list.Add(mob, item_list);
				}
				
				if (PanelBattle.initialGameMode == PanelBattle.GameMode.PvPArena) {
					// An unknown enemy slot adds no drop but leaves the empty list just created,
					// so HasItem still reports true for it.
					if (enemyDeck.GetCharacter(mob) == null)
						continue;
					
					Item drop = new Item();
					drop.Type = BaseData.PvEDungeon.EREWARD.CHARACTER_PIECE;
					drop.Kind = enemyDeck.GetCharacter(mob).ID;
					
					item_list.Add(drop);
				} else {
					
					
					BaseData.BaseRound roundInfo = null;

					// The round table is chosen by the act's kind; an act that is none of these
					// leaves roundInfo null.
					if(BaseData.Act.IsAdventure(selectedDungeonKey.ActID))
					{
						roundInfo = Singleton<BaseData>.Instance.GetPvERound(selectedDungeonKey, round);
						
					}
					else if(BaseData.Act.IsDaily(selectedDungeonKey.ActID))
					{
						roundInfo = Singleton<BaseData>.Instance.GetDailyRound(selectedDungeonKey, round);
						
					}
					else if(BaseData.Act.IsHades(selectedDungeonKey.ActID))
					{
						roundInfo = Singleton<BaseData>.Instance.GetHadesDungeon(selectedDungeonKey, round);
						
					}
					
					if (roundInfo == null) {
						Debug.LogError("DGWGameRewardManager [CharPieceInit] : No Round Info");
						// This returns from the whole method, so the remaining char-piece entries
						// are not processed.
						return;
					}
					
					Item drop = new Item();
					drop.Type = BaseData.PvEDungeon.EREWARD.CHARACTER_PIECE;
					// The character ID is stored with a fixed offset, which is subtracted to get
					// the Kind.
					drop.Kind = roundInfo.CharacterID[mob] - 9000000;
					BaseData.Character playerChar = Singleton<BaseData>.Instance.GetCharacter(drop.Kind);
					item_list.Add(drop);
				}
			}
			
		}
		
		public Dictionary<int, List<Item>> GetRoundItemList(int round) {
			if(parsedData.ContainsKey(round))
				return parsedData[round];
			return null;
		}

		public bool HasItem(int round, int mobIdx)
		{
			// True as soon as the mob key exists, even when its list is empty.
			if(parsedData.ContainsKey(round) == false)
				return false;

			if(parsedData[round].ContainsKey(mobIdx) == false)
				return false;

			return true;
		}
		
		public List<Item> GetItemDropByRoundAndMobIdx(int round, int mobIdx)
		{
			// Missing entries yield a new empty list so callers need no null check; found entries
			// return the stored list itself, so changes to it alter parsedData.
			if(HasItem(round, mobIdx) == false)
			{
				return new List<Item>();
			}
			else
			{
				return parsedData[round][mobIdx];
			}
		}
		
		public List<Item> GetDesignatedTypeOfItemsOnRound(int round, BaseData.PvEDungeon.EREWARD Type) {
			List<Item> collection = new List<Item>();
			// Scans every round and keeps only the one equal to round, collecting its items of the
			// given type from every mob.
			IDictionaryEnumerator rounds_enumerator = (IDictionaryEnumerator)parsedData.GetEnumerator();
			while(rounds_enumerator.MoveNext()) {
				int toRound = (int) rounds_enumerator.Key;
				Dictionary<int, List<Item>> round_item_list = (Dictionary<int, List<Item>>) rounds_enumerator.Value;
				if(toRound != round) continue;
				
				IDictionaryEnumerator round_enumerator = (IDictionaryEnumerator)round_item_list.GetEnumerator();
				while(round_enumerator.MoveNext()) {
					List<Item> mob_item_list = (List<Item>) round_enumerator.Value;
					for(int i = 0; i < mob_item_list.Count; ++i) {
						if(mob_item_list[i].Type == Type)
							collection.Add(mob_item_list[i]);
					}
				}
			}
			return collection;
		}
		
		
		public List<Item> GetDesignatedTypeOfItems(BaseData.PvEDungeon.EREWARD Type, int toRound = 100) {
			List<Item> collection = new List<Item>();
			
			IDictionaryEnumerator rounds_enumerator = (IDictionaryEnumerator)parsedData.GetEnumerator();
			while(rounds_enumerator.MoveNext()) {
				int round = (int) rounds_enumerator.Key;
				
				Dictionary<int, List<Item>> round_item_list = (Dictionary<int, List<Item>>) rounds_enumerator.Value;
				// Only rounds strictly below toRound are collected.
				if(round >= toRound) continue;
				
				IDictionaryEnumerator round_enumerator = (IDictionaryEnumerator)round_item_list.GetEnumerator();
				while(round_enumerator.MoveNext()) {
					List<Item> mob_item_list = (List<Item>) round_enumerator.Value;
					for(int i = 0; i < mob_item_list.Count; ++i) {
						if(mob_item_list[i].Type == Type)
							collection.Add(mob_item_list[i]);
					}
				}
			}
			return collection;
		}
		
		public void GetGoldConstantAndPercent(out int constant, out float percent) {
			int resultConstant = 0;
			float resultPercent = 0;
			
			List<Item> collectConSoils = GetDesignatedTypeOfItems(BaseData.PvEDungeon.EREWARD.GOLD, 100);
			List<Item> collectJackpots = GetDesignatedTypeOfItems(BaseData.PvEDungeon.EREWARD.GOLD_JACKPOT, 100);
			
			for(int i = 0; i < collectConSoils.Count; ++i) {
				// Each gold amount is truncated to int before summing, so 10.7 and 5.6 give 15.
				resultConstant += (int) collectConSoils[i].Amount;
			}
			
			for(int i = 0; i < collectJackpots.Count; ++i) {
				// A jackpot's bonus is its Amount minus one, so jackpots of 1.5 and 1.2 give a
				// percent of 0.7.
				resultPercent += (collectJackpots[i].Amount - 1);				
			}
			
			constant = resultConstant;
			percent = resultPercent;
		}
	}
}
