/*
 * Keeps inactive instances of one prefab on a stack under an optional container transform so they
 * can be reused. newObject pops and reactivates a stored instance, or instantiates a fresh one
 * when the stack is empty. free deactivates and stores a returned object until the stack holds
 * maxSize, and destroys it after that.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabPool{
	private  Stack<GameObject> freeObjects;
    private GameObject prefabRef;
    private int maxSize;
    private Transform poolContainer;

	public PrefabPool(GameObject prefabRef, int maxSize, int numStartObjects = 0, Transform container = null)
	{
		this.prefabRef = prefabRef;
        // A negative maxSize becomes 0, in which case nothing is prebuilt and free destroys every
        // returned object.
        this.maxSize = maxSize < 0 ? 0: maxSize;
		freeObjects = new Stack<GameObject>(this.maxSize);
        this.poolContainer = container;
		// The prebuilt count is capped at maxSize, e.g. maxSize 5 with numStartObjects 8 builds 5.
		if(numStartObjects > 0)
			this.add(numStartObjects > this.maxSize ? this.maxSize : numStartObjects);		
	}
	
	public void add(int numStartObjects)
	{
        while(numStartObjects-- > 0)
		{
		    GameObject newObj =  GameObject.Instantiate(prefabRef) as GameObject;
            newObj.transform.SetParent(poolContainer);
            newObj.SetActive(false);
			freeObjects.Push(newObj);
		}	
	}

    public GameObject newObject()
    {
        GameObject retObj;
        if (freeObjects.Count == 0)
        {		
            retObj = GameObject.Instantiate(prefabRef) as GameObject;
            retObj.transform.SetParent(this.poolContainer);
        }
        else
        {
            retObj = freeObjects.Pop();
            retObj.SetActive(true);
        }
        return retObj;
    }

    public bool hasAvaliableObjects()
    {
        return this.freeObjects.Count > 0;
    }

    public bool isFull()
    {
        return this.freeObjects.Count == this.maxSize;
    }

    public GameObject getRefPrefab()
    {
        return this.prefabRef;
    }
	
	public  void free(GameObject ob)
	{
		if(freeObjects.Count < maxSize)
		{
			freeObjects.Push(ob);
            ob.transform.SetParent(this.poolContainer);
            ob.SetActive(false);
		}
        else
        {
            MonoBehaviour.Destroy(ob);
        }
	}

    public void clear()
    {
        // Only drops the references; the pooled GameObjects stay in the scene, inactive.
        freeObjects.Clear();
    }
}
