/// <summary>
/// A module of the resource shop; the shop's layout tells it which resource the shop is for
/// before the module builds itself.
/// </summary>
public abstract class ResourceShopModule : FlexGridModule
{
	protected Resource mResourceType;

	public Resource ResourceType
	{
		get { return mResourceType; }
		set { mResourceType = value; }
	}
}
