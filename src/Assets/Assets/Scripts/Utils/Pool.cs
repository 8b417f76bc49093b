/*
 * Reuses objects of any reference type through a capped stack, creating new ones from the factory
 * when the stack is empty; returned objects are not reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//No garbage Pool
public class Pool<T> where T : class
{
	public interface PoolObjectFactory<U>{
		U createObject(); 
	}

	private  Stack<T> freeObjects;
	private  PoolObjectFactory<T> factory;
	private int maxSize;

	public Pool(PoolObjectFactory<T> factory, int maxSize, int numStartObjects = 0)
	{
		this.factory = factory;
        // A negative maxSize becomes 10, unlike PrefabPool, which uses 0.
        this.maxSize = maxSize < 0 ? 10 : maxSize;
		freeObjects = new Stack<T>(this.maxSize);
		init( numStartObjects > this.maxSize ? this.maxSize : numStartObjects);		
	}
	
	private void init(int numStartObjects)
	{
		for(int i = 0;i<numStartObjects;i++)
		{
			freeObjects.Push(factory.createObject());
		}	
	}
	
	public T newObject()
	{
		T restObj = default(T);
		if(freeObjects.Count == 0)
		{
			restObj = factory.createObject();
		}
		else
		{
			restObj = freeObjects.Pop();
		}
		
		return restObj;
	}
	
	/// <summary>
	/// Once the stack holds maxSize objects, further returns are simply not kept.
	/// </summary>
	public  void free(T ob)
	{
		if(freeObjects.Count < maxSize)
		{
			freeObjects.Push(ob);
		}	
	}
}
