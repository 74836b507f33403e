/*
 * Kinds of items a store can offer, with None as the last value.
 */
namespace Game
{
   public enum StoreItemTypes
   { 
	   Сurrency,
	   Equipment,
	   Emoji,
	   SlotInventory,
	   ChangeName,
	   Observation,
       SkipMission,
	   SpinSlotMachine,
	   None
   }
}
