/*
 * Adds a consumable type name to consumables, exposed through a property marked for saving.
 */
using UnityEngine;

public abstract class SaveableConsumable : Consumable, ISavegameSerializeable {
	public string consumableTypeName;
	
	[SaveGameValue]
	public string ConsumableTypeName {
		get { return consumableTypeName; }
		set { consumableTypeName = value; }
	}
}
