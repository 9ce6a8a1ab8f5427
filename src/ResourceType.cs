/// <summary>
/// Slots of a ResourcePackage: the byte at each index holds the amount (or id) of that kind.
/// The order is the layout of the packed bytes, so new kinds go at the end.
/// </summary>
public enum ResourceType
{
	RESOURCE_QUEST_ID = 0,
	RESOURCE_EXPERIENCE,
	RESOURCE_GEM,
	RESOURCE_HAPPY_STAR,
	RESOURCE_WOOL,
	RESOURCE_WOOD,
	RESOURCE_FLOWER
}
