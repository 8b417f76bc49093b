/*
 * Walks a transform tree depth first and, for each object with a Renderer, looks up a
 * RenderOrderModel named defaultName plus an underscore plus the object's name, then applies that
 * model's sorting layer and order in layer.
 */
using UnityEngine;

public static class RenderOrder {

	public static void renderOrder(Transform root, string defaultName) {
		renderOrderHelper(root, defaultName);
	}

	private static void renderOrderHelper(Transform tranform, string name) {
		if (tranform.GetComponent<Renderer>() != null) {
			RenderOrderModel val = BaseModel<RenderOrderModel>.findByProperty("Name", name +"_"+ tranform.name);
			if (val != null) {
				tranform.GetComponent<Renderer>().sortingLayerName = val.LayerName;
				tranform.GetComponent<Renderer>().sortingOrder = val.OrderInLayer;
            }
		}
		for (int i = 0; i < tranform.childCount; ++i) {
			renderOrderHelper(tranform.GetChild(i), name);
		}
	}
}
