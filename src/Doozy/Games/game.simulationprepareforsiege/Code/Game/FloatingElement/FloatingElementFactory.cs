/*
 * The constructor registers three floating-element pools under one container: standard text,
 * image, and critical-damage number. createDamFloatNumber then takes an object from the pool that
 * matches FloatingElementInfo.type and initialises its FloatingElement component from that info.
 */
using UnityEngine;

public class FloatingElementFactory {
    private Transform container;

    public FloatingElementFactory( Transform container ) {
        this.container = container;

        PoolSystem.initFloatingElementPrefabPool( Resources.Load<GameObject>( "gui/floating_elements/StandardFloatingElement" ), container );
        PoolSystem.initImageFloatingElementPrefabPool( Resources.Load<GameObject>( "gui/floating_elements/ImageFloatingElement" ), container );
        PoolSystem.initCriticalDamageFloatingNumberPrefabPool( Resources.Load<GameObject>( "gui/floating_elements/CriticalDamageFloatingNumber" ), container );
    }

    /// <summary>
    /// TEXT, CRITICAL_TEXT and IMAGE each map to their own pool. The pooled prefab must carry a
    /// FloatingElement component, which init configures from FEI.
    /// </summary>
    public FloatingElement createDamFloatNumber( FloatingElementInfo FEI ) {

        GameObject fe = null;

        switch( FEI.type ) {
            case FloatingElementType.TEXT:
                fe = PoolSystem.floatingElementPrefabPool.newObject();
                break;
            case FloatingElementType.CRITICAL_TEXT:
                fe = PoolSystem.criticalDamageFloatingNumberPrefabPool.newObject();
                break;
            case FloatingElementType.IMAGE:
                fe = PoolSystem.imageFloatingElementPrefabPool.newObject();
                break;
        }

        FloatingElement floatingElement = fe.GetComponent<FloatingElement>();
        floatingElement.init( FEI );

        return floatingElement;
    }
}
