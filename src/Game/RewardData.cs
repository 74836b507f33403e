/*
 * Serialized reward definition that turns its lists into one ResourceReward; only the
 * ResourceReward type is handled, and any other value throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class RewardData
	{
		public RewardTypes RewardType;
		public List<Emoji> Emojis;
		public List<Skin> Skins;
		public List<Vehicle> Vehicles;
		public List<Coins> Coins;
		public Slot Slots;

		/// <summary>
		/// The order is fixed: slots, coins, emojis, vehicles, then skin parts; every list and
		/// Slots must be non-null.
		/// </summary>
		public Reward GetReward()
		{
			switch (RewardType)
			{
				case RewardTypes.ResourceReward:
					var resources = new List<GameResource>();
					// A Slots.count of 2 plus one coin entry gives three resources; a count of
					// zero or less adds no slots.
					for (int i = 0; i < Slots.count; i++)
					{
						resources.Add(new SlotInventoryResource());
					}
					for (int i = 0; i < Coins.Count; i++)
					{
						resources.Add(new CurrencyResource(Coins[i].coins.CurrencyType, Coins[i].count));
					}
					for (int i = 0; i < Emojis.Count; i++)
					{
						resources.Add(new EmojiResource(Emojis[i].emoji.Id, Emojis[i].count));
					}
					for (int i = 0; i < Vehicles.Count; i++)
					{
						resources.Add(new EquipmentResource(Vehicles[i].vehicle.EquipmentType, Vehicles[i].vehicle.Id));
					}
					for (int i = 0; i < Skins.Count; i++)
					{
						// Missing skin parts are skipped, so one skin yields zero to three
						// equipment resources.
						if (Skins[i].head != null)
							resources.Add(new EquipmentResource(Skins[i].head.EquipmentType, Skins[i].head.Id));
						if (Skins[i].body != null)
							resources.Add(new EquipmentResource(Skins[i].body.EquipmentType, Skins[i].body.Id));
						if (Skins[i].legs != null)
							resources.Add(new EquipmentResource(Skins[i].legs.EquipmentType, Skins[i].legs.Id));
					}

					return new ResourceReward(resources.ToArray());
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
