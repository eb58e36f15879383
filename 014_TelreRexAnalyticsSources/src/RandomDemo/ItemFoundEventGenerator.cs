/*
 * Produces random item-found demo events from the item flags configured in the settings. Create
 * asks GenerateEv for a typed event matching one item picked at random from those set in the mask.
 * It then fills in the shared fields: timestamp, a region from RandomRect03, a new GUID and an
 * object ID. GenerateEv turns the mask into an ordered list of candidate items, draws one index
 * and maps that item to its event subclass with a random confidence.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Sources.RandomDemo
{
	public class ItemFoundEventGenerator : IRandomEventGenerator
	{
		private readonly RandomThings _random;
		private readonly ItemsDetectorSettings _settings;

		public ItemFoundEventGenerator(ItemsDetectorSettings settings)
		{
			_random = new RandomThings();
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		public TimeSpan TimeForEvent { get; set; }

		public AnalyticsEvent Create(DateTime timestamp)
		{

			// The settings value is cast to the Item flags enum so that individual bits can be
			// tested.
			var ev = GenerateEv((Item)_settings.Items);
			ev.EventTime = timestamp;
			ev.Region = _random.RandomRect03();
			ev.ID = Guid.NewGuid();

			ev.ObjectID = _random.RandomID();
			return ev;
		}

		private ItemFoundEvent GenerateEv(Item item)
		{
			var variants = new List<Item>();
			// NoItem is a candidate only when the whole mask equals it. Each later check adds an
			// item whose bits are all set, so the candidates come out in the order of these
			// checks.
			if (item == Item.NoItem) variants.Add(Item.NoItem);
			if ((item & Item.Knife) == Item.Knife) variants.Add(Item.Knife);

			if ((item & Item.Backpack) == Item.Backpack) variants.Add(Item.Backpack);

			if ((item & Item.Gun) == Item.Gun) variants.Add(Item.Gun);

			if ((item & Item.Phone) == Item.Phone) variants.Add(Item.Phone);

			if ((item & Item.Shocker) == Item.Shocker) variants.Add(Item.Shocker);

			if ((item & Item.Spray) == Item.Spray) variants.Add(Item.Spray);

			if ((item & Item.Stick) == Item.Stick) variants.Add(Item.Stick);

			// The drawn value is used directly as a position in variants, so it has to stay below
			// variants.Count.
			var variantIndex = _random.RandomPercent(0, variants.Count);
			ItemFoundEvent ev = null;
			// These are separate ifs, not else-ifs, so the last branch that matches sets ev.
			if (variants[variantIndex] == Item.Knife)
			{
				// RandomPercent(0, 101) / 100f scales a whole-number draw to a fraction; for
				// example, a draw of 73 becomes 0.73.
				ev = new KnifeFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (variants[variantIndex] == Item.Backpack)
			{
				ev = new BackpackFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (variants[variantIndex] == Item.Gun)
			{
				ev = new GunFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (variants[variantIndex] == Item.Phone)
			{
				ev = new PhoneFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (variants[variantIndex] == Item.Shocker)
			{
				ev = new ShockerFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (variants[variantIndex] == Item.Spray)
			{
				ev = new SprayFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			if (variants[variantIndex] == Item.Stick)
			{
				ev = new StickFoundEvent
				{
					ItemConfidence = _random.RandomPercent(0, 101) / 100f
				};
			}
			return ev;
		}
	}
}
