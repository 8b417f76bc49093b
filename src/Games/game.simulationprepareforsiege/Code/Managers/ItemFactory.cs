/*
 * Builds an Item from the model for a TID and level, choosing its behaviour class by reflection
 * from the model's Behavior text.
 */
using UnityEngine;
using System;

public class ItemFactory {

    public ItemFactory() {

    }

    public Item createNewItem( int id, int fromCaravanID, TID tid, int level ) {
        ItemModel model = ItemModel.getByTID( tid, level );
        string behavior = model.Behavior;
        IItemBehavior itemBehavior = new ItemBehaviorEmpty();
        // Spaces are removed and "ItemBehavior" is prefixed, so "Heal Boost" would give
        // ItemBehaviorHealBoost. A null or empty Behavior keeps ItemBehaviorEmpty. If no type
        // matches the name, Type.GetType returns null and Activator.CreateInstance throws. A type
        // that is not an IItemBehavior becomes null through the as cast.
        if( !string.IsNullOrEmpty( behavior ) ) {            
            behavior = convertName( model.Behavior );
            Type type = Type.GetType( behavior );
            itemBehavior = Activator.CreateInstance( type ) as IItemBehavior;
        }
        Item item = new Item( id, fromCaravanID, model, itemBehavior );
        return item;
    }

    private string convertName( string name ) {
        return "ItemBehavior" + name.Replace( " ", string.Empty );
    }
}
