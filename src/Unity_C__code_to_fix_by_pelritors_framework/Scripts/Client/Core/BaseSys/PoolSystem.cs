/*
 * Holds the game's shared object pools in static members so any code can borrow and return
 * instances. Typed pools for path-edge stacks, goal objects, unit animator systems and steering
 * behaviours are built through small factory classes as soon as the class is first used. Prefab
 * pools live either in named fields, each filled by its own init method, or in a dictionary keyed
 * by name, filled by initPrefabPool and reached through getPool, newObject, free and
 * hasAvaliableObjects. Several init methods also hand the new pool to the LoadPoolsAsync
 * singleton, and clear empties both the named and the keyed pools.
 */
using UnityEngine;
using System.Collections.Generic;
using PelriTor.Framework.AnimationSys;

public static class PoolSystem {
	/// <summary>
	/// Each factory's createObject is how its pool builds a fresh instance. The two numbers after
	/// the factory go straight to Pool and differ per pool: 100 here, 200 for the goal pools, 300
	/// for waits, animator systems and steering behaviours.
	/// </summary>
	public static Pool<Stack<PathEdge>> stacksPool = new Pool<Stack<PathEdge>>(new StackFactory(), 100, 100);
    private class StackFactory : Pool<Stack<PathEdge>>.PoolObjectFactory<Stack<PathEdge>> {
        public Stack<PathEdge> createObject(){ return new Stack<PathEdge>(); }
    }

    public static Pool<GoalFollowPathCheckingToAttack> GFPathCheckAttackPool = new Pool<GoalFollowPathCheckingToAttack>(new GFPathCheckingToAttackFactory(), 200, 200);
    private class GFPathCheckingToAttackFactory : Pool<GoalFollowPathCheckingToAttack>.PoolObjectFactory<GoalFollowPathCheckingToAttack> {
        public GoalFollowPathCheckingToAttack createObject() { return new GoalFollowPathCheckingToAttack(); }
    }

	public static Pool<GoalAttackTarget> GAttackTargetPool = new Pool<GoalAttackTarget>(new GoalAttackTargetFactory(), 200, 200);
	private class GoalAttackTargetFactory : Pool<GoalAttackTarget>.PoolObjectFactory<GoalAttackTarget> {
		public GoalAttackTarget createObject(){ return new GoalAttackTarget(); }
	}

    public static Pool<GoalMoveCloseToTarget> GMoveCloseToTargetPool = new Pool<GoalMoveCloseToTarget>(new GoalMoveCloseToTargetPoolFactory(), 200, 200);
    private class GoalMoveCloseToTargetPoolFactory : Pool<GoalMoveCloseToTarget>.PoolObjectFactory<GoalMoveCloseToTarget> {
        public GoalMoveCloseToTarget createObject() { return new GoalMoveCloseToTarget(); }
    }

    public static Pool<GoalWait> GoalWaitPool = new Pool<GoalWait>(new GoalWaitPoolFactory(), 300, 300);
    private class GoalWaitPoolFactory : Pool<GoalWait>.PoolObjectFactory<GoalWait> {
        public GoalWait createObject() { return new GoalWait(); }
    }

    public static Pool<UnitAnimatorSystem> unitAnimSysPool = new Pool<UnitAnimatorSystem>(new UnitAnimatorSystemFactory(), 300, 300);
    private class UnitAnimatorSystemFactory : Pool<UnitAnimatorSystem>.PoolObjectFactory<UnitAnimatorSystem> {
		public UnitAnimatorSystem createObject(){ return new UnitAnimatorSystem(null); }
	}

	public static Pool<SteeringBehavior2> steeringBehPool = new Pool<SteeringBehavior2>(new SteeringBehaviorFactory(), 300, 300);
	private class SteeringBehaviorFactory : Pool<SteeringBehavior2>.PoolObjectFactory<SteeringBehavior2> {
		public SteeringBehavior2 createObject(){ return new SteeringBehavior2(null); }
	}

    /// <summary>
    /// Public, unlike the other factories, so code outside this class can build a Pool of Unity
    /// objects; every createObject call adds a new empty GameObject named PoolGameObject to the
    /// active scene.
    /// </summary>
    public class GameObjectFactory : Pool<UnityEngine.Object>.PoolObjectFactory<UnityEngine.Object> {
        public UnityEngine.Object createObject() { return new GameObject("PoolGameObject"); }
    }

	#region framework Pool prefabs

    /// <summary>
    /// These named pools stay null until their init method runs, which is why clear checks each one
    /// before use.
    /// </summary>
    public static PrefabPool arrowProjectile;
    public static PrefabPool unitPrefabPool;

    //GUI
    public static PrefabPool floatingElementPrefabPool;
    public static PrefabPool imageFloatingElementPrefabPool;
    public static PrefabPool criticalDamageFloatingNumberPrefabPool;

    //MapEditor
    public static PrefabPool movableItemLinePrefabPool;
    public static PrefabPool animSysPrefabPool;
    public static PrefabPool audioSourcePrefabPool;
    public static PrefabPool buildingCellPrefabPool;
    public static PrefabPool buildingConstructionPolesPrefabPool;

    //GUI battle
    public static PrefabPool guiInventoryActiveItemPrefabPool;
    public static PrefabPool guiInventoryItemPrefabPool;
    public static PrefabPool guiRouletteInventoryItemPrefabPool;
    public static PrefabPool guiMessagesPrefabPool;
    public static PrefabPool guiChatMessagesPrefabPool;
    public static PrefabPool guiGUIShopBuildingPrefabPool;
    public static PrefabPool guiGUIShopResourcePrefabPool;
    public static PrefabPool guiGUIShopBillingPrefabPool;
    public static PrefabPool guiGUIShopShieldPrefabPool;
    public static PrefabPool guiGUIChatPosButtonPrefabPool;
	
	#endregion

    /// <summary>
    /// Pools registered by name through initPrefabPool. The accessors below index it directly, so a
    /// name never registered throws KeyNotFoundException and a null name throws
    /// ArgumentNullException.
    /// </summary>
    private static IDictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

    //Use to get an initialized pool. Not create new one on the fly.
    public static PrefabPool getPool(string poolRefName)
    {
        return prefabPools[poolRefName];
    }

    public static void free(string poolRefName, GameObject gameObj)
    {
        prefabPools[poolRefName].free(gameObj);
    }

    /// <summary>
    /// newObject and hasAvaliableObjects only forward to the named pool; what happens when it has
    /// nothing left is decided by PrefabPool.
    /// </summary>
    public static GameObject newObject(string poolRefName)
    {
        return prefabPools[poolRefName].newObject();
    }

    public static bool hasAvaliableObjects(string poolRefName)
    {
        return prefabPools[poolRefName].hasAvaliableObjects();
    } 

    /// <summary>
    /// Arrow pool gets maxSize 50 with no starting objects, then goes to LoadPoolsAsync with 20 and
    /// 0. Each call builds a new pool, overwrites the field without clearing the earlier pool and
    /// registers again.
    /// </summary>
    public static void initArrowProjectilePool(GameObject refPrefab, Transform container) {
        arrowProjectile = createPrefabPool(refPrefab, 50, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(arrowProjectile, 20, 0);
    }

    /// <summary>
    /// The only named pool whose size and start count come from the caller; unlike the arrow pool
    /// it is not passed to LoadPoolsAsync.
    /// </summary>
    public static void initUnitPrefabPool(GameObject refPrefab, Transform container, int maxSize, int numStartsObjects) {
        unitPrefabPool = createPrefabPool(refPrefab, maxSize, numStartsObjects, container);
    }


    /// <summary>
    /// The caller gives the start count before the max, while createPrefabPool takes the max first;
    /// for example initPrefabPool("x", p, c, 5, 20) makes a pool with maxSize 20 and 5 starting
    /// objects.
    /// </summary>
    public static void initPrefabPool(string poolRefName, GameObject refPrefab, Transform container, int numStartObjs, int maxObjs)
    {
        // A name already registered is ignored, so the first prefab, container and sizes stay in
        // use until clear empties the dictionary.
        if (!prefabPools.ContainsKey(poolRefName))
        {
            PrefabPool prefabPool = createPrefabPool(refPrefab, maxObjs, numStartObjs, container);
            prefabPools.Add(poolRefName, prefabPool);
        }
    }

    //GUI prefabs

    public static void initFloatingElementPrefabPool(GameObject refPrefab, Transform container) {
        // Floating elements get maxSize 5 and no starting objects, then LoadPoolsAsync gets 5 and
        // 2; the image variant below uses the same numbers.
        floatingElementPrefabPool = createPrefabPool(refPrefab, 5, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(floatingElementPrefabPool, 5, 2);
    }

    public static void initImageFloatingElementPrefabPool(GameObject refPrefab, Transform container) {
        imageFloatingElementPrefabPool = createPrefabPool(refPrefab, 5, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(imageFloatingElementPrefabPool, 5, 2);
    }

    public static void initCriticalDamageFloatingNumberPrefabPool(GameObject refPrefab, Transform container) {
        // Critical-damage numbers get maxSize 10 and, unlike the other two floating pools, are not
        // handed to LoadPoolsAsync.
        criticalDamageFloatingNumberPrefabPool = createPrefabPool(refPrefab, 10, 0, container);
    }

    // MapEditor prefabs
    

    public static void initMovableItemLinesPrefabPool(GameObject refPrefab, Transform container) {
        movableItemLinePrefabPool = createPrefabPool(refPrefab, 20, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(movableItemLinePrefabPool, 5, 1);
    }

    public static void initAnimSysPool(GameObject refPrefab, Transform container) {
        animSysPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(animSysPrefabPool, 5, 0);
    }

    public static void initAudioSourcePrefabPool(GameObject refPrefab, Transform container) {
        audioSourcePrefabPool = createPrefabPool(refPrefab, 80, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(audioSourcePrefabPool, 40, 5);
    }

    //GUI battle

    public static void initBuildingCellPrefabPool(GameObject refPrefab, Transform container) {
        buildingCellPrefabPool = createPrefabPool(refPrefab, 25, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(buildingCellPrefabPool, 16, 1);
    }

    /// <summary>
    /// Construction poles get maxSize 16, and the first number given to LoadPoolsAsync is half of
    /// that, 8.
    /// </summary>
    public static void initBuildingConstructionPolesPrefabPool(GameObject refPrefab, Transform container) {
        buildingConstructionPolesPrefabPool = createPrefabPool(refPrefab, 16, 0, container);
        Singleton<LoadPoolsAsync>.Instance.addPool(buildingConstructionPolesPrefabPool, 8, 1);
    }

    public static void initGUIInventoryActiveItemPrefabPool(GameObject refPrefab, Transform container) {
        // Guarded: once the field is set the call does nothing. Because clear calls clear on these
        // pools but leaves the fields set, a later call keeps the existing pool and ignores the
        // new prefab and container. Every GUI init method below uses the same guard.
        if (guiInventoryActiveItemPrefabPool == null) {
            // The three inventory pools start with 50 objects each, while most pools here start at
            // 0.
            guiInventoryActiveItemPrefabPool = createPrefabPool(refPrefab, 200, 50, container);
        }
    }

    public static void initGUIInventoryItemPrefabPool(GameObject refPrefab, Transform container) {
        if (guiInventoryItemPrefabPool == null) {
            guiInventoryItemPrefabPool = createPrefabPool(refPrefab, 200, 50, container);
        }
    }

    public static void initGUIRouletteInventoryItemPrefabPool(GameObject refPrefab, Transform container) {
        if (guiRouletteInventoryItemPrefabPool == null) {
            guiRouletteInventoryItemPrefabPool = createPrefabPool(refPrefab, 200, 50, container);
        }
    }

    public static void initGUIMessagesPrefabPool(GameObject refPrefab, Transform container) {
        if (guiMessagesPrefabPool == null) {
            guiMessagesPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
        }
    }

    public static void initGUIChatMessagesPrefabPool(GameObject refPrefab, Transform container) {
        if (guiChatMessagesPrefabPool == null) {
            guiChatMessagesPrefabPool = createPrefabPool(refPrefab, 200, 0, container);
        }
    }

    public static void initGUIShopBuildingPrefabPool(GameObject refPrefab, Transform container) {
        if (guiGUIShopBuildingPrefabPool == null) {
            guiGUIShopBuildingPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
            // The shop pools are the only guarded pools also given to LoadPoolsAsync, each with 4
            // as its second number.
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopBuildingPrefabPool, 10, 4);
        }
    }

    public static void initGUIShopResourcePrefabPool(GameObject refPrefab, Transform container) {
        if (guiGUIShopResourcePrefabPool == null) {
            guiGUIShopResourcePrefabPool = createPrefabPool(refPrefab, 20, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopResourcePrefabPool, 10, 4);
        }
    }

    public static void initGUIShopBillingPrefabPool(GameObject refPrefab, Transform container) {
        if (guiGUIShopBillingPrefabPool == null) {
            guiGUIShopBillingPrefabPool = createPrefabPool(refPrefab, 20, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopBillingPrefabPool, 10, 4);
        }
    }

    public static void initGUIShopShieldPrefabPool(GameObject refPrefab, Transform container) {
        if (guiGUIShopShieldPrefabPool == null) {
            guiGUIShopShieldPrefabPool = createPrefabPool(refPrefab, 10, 0, container);
            Singleton<LoadPoolsAsync>.Instance.addPool(guiGUIShopShieldPrefabPool, 5, 4);
        }
    }

    public static void initGUIChatPosButtonPrefabPool(GameObject refPrefab, Transform container) {
        if (guiGUIChatPosButtonPrefabPool == null) {
            guiGUIChatPosButtonPrefabPool = createPrefabPool(refPrefab, 0, 0, container);
        }
    }

    // End pool prefabs



    private static PrefabPool createPrefabPool(GameObject refPrefab, int maxSize, int numStartObjects, Transform container) {
        // The single place a PrefabPool is constructed, taking the prefab, maxSize, starting count
        // and parent container in that order.
        return new PrefabPool(refPrefab, maxSize, numStartObjects, container);
    }

    /// <summary>
    /// Clears each named pool that has been created, then the keyed pools; the named fields keep
    /// their references afterwards.
    /// </summary>
    public static void clear()
    {
        //Destroy prefabs
        if (arrowProjectile != null) { arrowProjectile.clear(); }
        if (unitPrefabPool != null) { unitPrefabPool.clear(); }
        if (floatingElementPrefabPool != null) { floatingElementPrefabPool.clear(); }
        if (imageFloatingElementPrefabPool != null) { imageFloatingElementPrefabPool.clear(); }
        if (criticalDamageFloatingNumberPrefabPool != null) { criticalDamageFloatingNumberPrefabPool.clear(); }
        if (movableItemLinePrefabPool != null) { movableItemLinePrefabPool.clear(); }
        if (animSysPrefabPool != null) { animSysPrefabPool.clear(); }
        if (audioSourcePrefabPool != null) { audioSourcePrefabPool.clear(); }
        if (guiInventoryActiveItemPrefabPool != null) { guiInventoryActiveItemPrefabPool.clear(); }
        if (guiInventoryItemPrefabPool != null) { guiInventoryItemPrefabPool.clear(); }
        if (guiRouletteInventoryItemPrefabPool != null) { guiRouletteInventoryItemPrefabPool.clear(); }
        if (guiMessagesPrefabPool != null) { guiMessagesPrefabPool.clear(); }
        if (guiGUIShopBuildingPrefabPool != null) { guiGUIShopBuildingPrefabPool.clear(); }
        if (guiGUIShopResourcePrefabPool != null) { guiGUIShopResourcePrefabPool.clear(); }
        if (guiGUIShopBillingPrefabPool != null) { guiGUIShopBillingPrefabPool.clear(); }
        if (guiGUIShopShieldPrefabPool != null) { guiGUIShopShieldPrefabPool.clear(); }
        if (guiChatMessagesPrefabPool != null) { guiChatMessagesPrefabPool.clear(); }
        // Each keyed pool is cleared before the dictionary is emptied, so initPrefabPool can
        // register those names again afterwards.
        if(prefabPools != null) {
            foreach (PrefabPool pref in prefabPools.Values) {
                pref.clear();
            }
            prefabPools.Clear();
        }
    }
}
