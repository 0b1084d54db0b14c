using UnityEngine;
using System.Collections.Generic;

namespace CyroTra
{
	/// <summary>
	/// Shatters a sprite into a grid of elements that fly from a centre and fade; destroys itself
	/// when all are finished.
	/// </summary>
	public class SpriteExplosion : MonoBehaviour
	{
		// * Set by initiator
		public ArcadeBreakout m_GameManager;

		// * Editor assigned objects
		public GameObject m_SpriteExplosionElementPrefab;

		// * State by class members
		List<SpriteExplosionElement> m_Children;
		int m_GridDimX;
		int m_GridDimY;

		public void Create(SpriteRenderer xSourceSprite, int iGridDimX, int iGridDimY, Vector3 xExplosionCenter, Vector3 xEplosionDirection, float fMinLife, float fMaxLife , float fMinSpeedScalar, float fMaxSpeedScalar)
		{
			// * Set scale based on the thing we are replacing
			transform.localScale = xSourceSprite.transform.localScale;

			// * Set up members
			m_GridDimX = iGridDimX;
			m_GridDimY = iGridDimY;

			// * Determine data per-element based on sprite

			// * Color
			Color xSpriteColor = xSourceSprite.color;

			// * Get set up for bounds calculations - we want the corners but the transform point is the centre
			Bounds xMyBounds = xSourceSprite.bounds;
			Vector3 xWorldBoundsMin = transform.InverseTransformPoint (xMyBounds.min);
			// Despite the name this is the bounds size in local space, measured from the min
			// corner.
			Vector3 xWorldBoundMax = transform.InverseTransformPoint (xMyBounds.max) - xWorldBoundsMin;

			Vector3 xLocalExplosionCenter = transform.InverseTransformPoint (xExplosionCenter);


			// * Pixel coords for subdiving texture
			Rect xSpriteTexPixelRect = xSourceSprite.sprite.textureRect;

			// * World space subdivisions for positioning + scale
			float fLocalWidthPerElement = xWorldBoundMax.x / iGridDimX;
			float fLocalHeightPerElement = xWorldBoundMax.y / iGridDimY;

			// * Sub image stuff
			float fSubImagePixelWidthPerElement = xSpriteTexPixelRect.width / iGridDimX;
			float fSubImagePixelHeightPerElement = xSpriteTexPixelRect.height / iGridDimY;

			// * Sprite bounds
			Vector2 fSubImagePivotPoint = new Vector2 (0.0f, 0.0f);
			Vector3 fSubImagePixelMinIter = xSpriteTexPixelRect.min;

			// * Element data
			m_Children = new List<SpriteExplosionElement> (iGridDimX * iGridDimY);

			// * Create the elements we need here
			Vector3 xMinIter = xWorldBoundsMin;
			for (int iY = 0;
				iY < iGridDimY;
				++iY)
			{
				// * New row - reset accordingly
				fSubImagePixelMinIter.x = xSpriteTexPixelRect.min.x;
				xMinIter.x = xWorldBoundsMin.x;

				// * Add new
				for (int iX = 0;
					iX < iGridDimX;
					++iX)
				{
					// * Create the element
					GameObject xElement = Instantiate ( m_SpriteExplosionElementPrefab, Vector3.zero, Quaternion.identity, transform );
					xElement.transform.localPosition = xMinIter;
					SpriteExplosionElement xElementScript = xElement.GetComponent<SpriteExplosionElement> ();
					xElementScript.m_GameManager = m_GameManager;

					// * The sprite itself

					// * Create substrip rect for new sprite
					Rect xSubSpriteRect = new Rect (fSubImagePixelMinIter.x, fSubImagePixelMinIter.y, fSubImagePixelWidthPerElement, fSubImagePixelHeightPerElement);

					// Pixels per unit is fixed at 100, so sub-sprite size matches the source only
					// if it used the same value.
					xElementScript.m_TempSprite = Sprite.Create (xSourceSprite.sprite.texture, xSubSpriteRect, fSubImagePivotPoint, 100.0f);
					xElementScript.m_SpriteRenderer.sprite = xElementScript.m_TempSprite;

					xElementScript.m_SpriteRenderer.color = xSpriteColor;

					// * Calculate velocity 
					Vector3 xExplodeVel = xMinIter - xLocalExplosionCenter;
					xExplodeVel.Normalize ();
					xExplodeVel += xEplosionDirection;

					xElementScript.m_Velocity = Random.Range (fMinSpeedScalar, fMaxSpeedScalar) * xExplodeVel;
					xElementScript.m_LifeSpan = Random.Range (fMinLife, fMaxLife);

					// * Finished
					m_Children.Add (xElementScript);

					// * Cell width
					xMinIter.x += fLocalWidthPerElement;

					// * Sprite sub-image width
					fSubImagePixelMinIter.x += fSubImagePixelWidthPerElement;
				}

				// * Shift to the next row
				xMinIter.y += fLocalHeightPerElement;

				// * Shift to the next subimage row
				fSubImagePixelMinIter.y += fSubImagePixelHeightPerElement;
			}
		}

		public void Update()
		{
			if (null == m_Children || 0 == m_Children.Count)
			{
				return;
			}

			int iNumToProcess = m_Children.Count;

			int iAlive = 0;
			for (int iIter = 0;
				iIter < iNumToProcess;
				++iIter)
			{
				if (m_Children [iIter].FrameMove ())
				{
					++iAlive;
				}
			}

			if (0 == iAlive)
			{
				Destroy (gameObject);
			}
		}
    }
}
