/*
 * Cell component that the map generator creates once per sector, passing itself to init.
 */
using UnityEngine;

public class GUISector : MonoBehaviour
{
	//Private vars
	private GUIGlobalMapGenerator _mapGenerator;
	
	public void init(GUIGlobalMapGenerator mapGenerator)
	{
	}
	
	public void updateData()
	{
		
	}
}
