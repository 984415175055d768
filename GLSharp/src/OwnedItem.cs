using System.Collections.Generic;

namespace GLSharp
{
	/// <summary>
	/// The owner of an OwnedItemCollection's items.
	/// </summary>
	public interface IItemCollectionOwner<TItem>
	{
		IList<TItem> ItemCollection { get; }
	}

	/// <summary>
	/// An item that knows the owner of the collection holding it.
	/// </summary>
	public interface IOwnedItem<TOwner>
	{
		TOwner Owner { get; }
	}
}
