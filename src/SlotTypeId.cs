/// <summary>
/// Kind of part slot in the garage (the older SlotDetail): a plain part, a fitting that shows the
/// last rewarded part, a VIP part, or the next part of the reward.
/// </summary>
public enum SlotTypeId
{
    Simple,
    Fitting,
    Vip,
    NextDetail
}
