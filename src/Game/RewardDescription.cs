/*
 * Inspector-facing reward description of ids and pairs, flattened into one ResourceReward in the
 * order slots, currency, emojis, vehicles, head, body, legs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class RewardDescription
	{
		/// <summary>
		/// For each Vector2Int pair, x is passed as the resource's first constructor argument and y
		/// as its second.
		/// </summary>
		[Unique("Emoji", typeof(EmojiItem), 80)] public Vector2Int[] Emojis;
		[Unique("Head", typeof(ItemBodyPartHead), 80)] public int[] HeadSkins;
		[Unique("Body", typeof(ItemBodyPartBody), 80)] public int[] BodySkins;
		[Unique("Legs", typeof(ItemBodyPartLegs), 80)] public int[] LegsSkins;
		/// <summary>
		/// Vehicle ids are always added with EquipmentTypes.Hover.
		/// </summary>
		[Unique("Vehicle", typeof(ItemBodyPartVehicle), 80)] public int[] Vehicles;
		[Unique("Currency", typeof(Currency), 80)] public Vector2Int[] Currency;
		public int Slots;

		/// <summary>
		/// Every array must be non-null, though empty arrays add nothing; a Slots value of zero or
		/// less adds no slot resources, while 3 adds three.
		/// </summary>
		public Reward GetReward()
		{
			var resources = new List<GameResource>();
			for (int i = 0; i < Slots; i++)
			{
				resources.Add(new SlotInventoryResource());
			}
			for (int i = 0; i < Currency.Length; i++)
			{
				resources.Add(new CurrencyResource(Currency[i].x, Currency[i].y));
			}

			for (int i = 0; i < Emojis.Length; i++)
			{
				resources.Add(new EmojiResource(Emojis[i].x, Emojis[i].y));
			}
			for (int i = 0; i < Vehicles.Length; i++)
			{
				resources.Add(new EquipmentResource(EquipmentTypes.Hover, Vehicles[i]));
			}
			for (int i = 0; i < HeadSkins.Length; i++)
			{
				resources.Add(new EquipmentResource(EquipmentTypes.Head, HeadSkins[i]));
			}
			for (int i = 0; i < BodySkins.Length; i++)
			{
				resources.Add(new EquipmentResource(EquipmentTypes.Body, BodySkins[i]));
			}
			for (int i = 0; i < LegsSkins.Length; i++)
			{
				resources.Add(new EquipmentResource(EquipmentTypes.Legs, LegsSkins[i]));
			}
			
			return new ResourceReward(resources.ToArray());
		}
	}
}
