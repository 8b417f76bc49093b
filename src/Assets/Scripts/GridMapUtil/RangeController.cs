/*
 * Sizes two child sprites, MinRange and MaxRange, so they outline an entity's minimum and maximum
 * range on the isometric tile grid. Awake finds and hides both sprites and disables this
 * component's Update. init then turns each tile range into a scale for its child, or destroys the
 * child when that range is zero or less. Each later setter checks each renderer for null, so it
 * only touches the children that survived init.
 */
using System;
using UnityEngine;

public class RangeController : MonoBehaviour {
		
		private SpriteRenderer maxRangeSpRend, minRangeSpRend;
		private bool didDoAwake = false;
        
        /// <summary>
        /// Angle of the tile diagonal. distX and distY work out equal to scale1TileX and
        /// scale1TileY, up to float rounding, because the hypotenuse of the two half-scales is half
        /// their shared length.
        /// </summary>
        private static readonly float angleR = Mathf.Atan(0.5954545f);
        private static readonly float scale1TileX = Mathf.Cos(angleR) * Constants.HYPOTENUSE_TILE_SIZE / 1.5f * 2;
        private static readonly float scale1TileY = Mathf.Sin(angleR) * Constants.HYPOTENUSE_TILE_SIZE / 1.5f * 2;
        private static readonly float distX = Mathf.Cos(angleR) * Mathf.Sqrt(Mathf.Pow(scale1TileX / 2, 2) + Mathf.Pow(scale1TileY / 2, 2)) * 2;
        private static readonly float distY = Mathf.Sin(angleR) * Mathf.Sqrt(Mathf.Pow(scale1TileX / 2, 2) + Mathf.Pow(scale1TileY / 2, 2)) * 2;

        /// <summary>
        /// Negative corrections added in init for even widths; setRange adds them to every scale it
        /// computes.
        /// </summary>
        private float offsetx = 0f, offsety = 0f;
        
		void Awake () {
				useGUILayout = false;
				// Hides the renderers until show(true) is called, and stops Update from running.
				enabled = false;
				
				minRangeSpRend = transform.FindChild ("MinRange").GetComponent<SpriteRenderer> ();
				maxRangeSpRend = transform.FindChild ("MaxRange").GetComponent<SpriteRenderer> ();
		
				minRangeSpRend.enabled = false;
				maxRangeSpRend.enabled = false;
		
		        didDoAwake = true;
		}

        /// <summary>
        /// Range counts from the entity's edge, so half the width is added first: eWidth 3 with
        /// maxRange 2 becomes 3. Awake runs here if Unity has not run it yet, because the child
        /// renderers are needed below. Always returns true.
        /// </summary>
        public bool init(int eWidth,int eHeight, int maxRange, int minRange = 0) {
		
				// Convert range to tileSpace coordinates.
				maxRange += eWidth / 2;
                
                if (eWidth % 2 == 0)
                {
                    offsetx -= 0.1375f;
                    offsety -= 0.081875f;
                }
		
				if (!didDoAwake) {
					    Awake();
				}
				
				if (minRange > 0) {
						minRange += eWidth / 2;
						setRange (minRange, minRangeSpRend.transform);
				} else {
				        // The renderer is removed from GenericSpriteRendererCtrl before its object
				        // is destroyed. The field is then nulled so the setters skip it.
				        GetComponent<GenericSpriteRendererCtrl> ().remove(minRangeSpRend);
                        UnityEngine.Object.DestroyImmediate(minRangeSpRend.gameObject);
						minRangeSpRend = null;
				}
				
				if (maxRange > 0) {
					    setRange (maxRange, maxRangeSpRend.transform);
				} else {
				        GetComponent<GenericSpriteRendererCtrl> ().remove(maxRangeSpRend);
                        UnityEngine.Object.DestroyImmediate(maxRangeSpRend.gameObject);
						maxRangeSpRend = null;
				}

				return true;
		}

		public void setRange(int range, Transform rangeT) {
                // With distX equal to scale1TileX, each tile of range adds two tile widths. Range
                // 3 gives 7 * scale1TileX + offsetx, and the same pattern holds for Y.
                CSTransform.setScale(rangeT, (scale1TileX + distX) * range + scale1TileX + offsetx, (scale1TileY + distY) * range + scale1TileY + offsety);
		}

		/// <summary>
		/// Show or hide ranges.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		public void show(bool show) {
				if (minRangeSpRend != null)
						minRangeSpRend.enabled = show;
				if (maxRangeSpRend != null)
						maxRangeSpRend.enabled = show;

		}
		public void setColor(Color c) {
				if (minRangeSpRend != null)
						CSSpriteRenderer.setColor(minRangeSpRend, c);
				if (maxRangeSpRend != null)
						CSSpriteRenderer.setColor(maxRangeSpRend, c);

		}
		public void setColor(float r, float g, float b, float alpha = 1) {
				if (minRangeSpRend != null)
						CSSpriteRenderer.setColor(minRangeSpRend, r, g, b, alpha);
				if (maxRangeSpRend != null)
						CSSpriteRenderer.setColor(maxRangeSpRend, r, g, b, alpha);

		}

		public void setLayer(string layer) {
				if (minRangeSpRend != null)
						minRangeSpRend.sortingLayerName = layer;
				if (maxRangeSpRend != null)
						maxRangeSpRend.sortingLayerName = layer;

		}

		public void setSorteringOrder(int order) {
				if (minRangeSpRend != null)
						minRangeSpRend.sortingOrder = order;
				if (maxRangeSpRend != null)
						maxRangeSpRend.sortingOrder = order;
		}

        public void setRotationAngle(float angleD)
        {
            if (minRangeSpRend != null)
                CSTransform.setRotationZ(minRangeSpRend.transform, angleD);
            if (maxRangeSpRend != null)
                CSTransform.setRotationZ(maxRangeSpRend.transform, angleD);
        }
}
