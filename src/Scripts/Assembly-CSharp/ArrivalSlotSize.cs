// Slot sizes an engine takes at the arrival (air) quarter; SlotSize 0 needs no free slot.
public static class ArrivalSlotSize
{
	public const int size_1x1 = 0;
}
