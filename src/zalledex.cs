// A namespace of the maker's shared code. VipSlotDetail imports it, but nothing in it is used,
// so it only needs to exist.
namespace zalledex
{
}
