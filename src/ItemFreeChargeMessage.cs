/*
 * Uses the plural description with the item count when more than one charge is granted, and the
 * singular otherwise, before the inherited setup runs.
 */
using UnityEngine;

public class ItemFreeChargeMessage : ItemUnlockMessage {

    public int itemCount = 1;

    public override void Initialize(){
        if(itemCount > 1){
            mDescription = galrerel.Language.GetStringWithParams("T_FREE_ITEM_CHARGES", "number", itemCount.ToString());
        }
        else{
            mDescription = galrerel.Language.Get("T_FREE_ITEM_CHARGE");
        } 
        
        base.Initialize();
    }
}
