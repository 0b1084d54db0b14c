using UnityEngine;
using System.Collections.Generic;

namespace CyroTra
{
	/// <summary>
	/// Destructible defence base built as a grid of m_Width by m_Height blocks; block (x, y) lives
	/// at index y * m_Width + x, row 0 at the bottom.
	/// </summary>
	public class SpaceInvadersBase : MonoBehaviour
	{
		// * Variables set from Editor
		public float m_BlockDim = 0.1f;
		public int m_Width = 10;
		public int m_Height = 3;
		public GameObject m_BuildingBlock;

		// * Game
		BoxCollider2D m_MyBoxCollider;
		List<GameObject> m_Blocks;

		private void Awake()
		{
			// * Get cached instances
			m_MyBoxCollider = GetComponent<BoxCollider2D> ();
		}

		/// <summary>
		/// Blocks must exist before ShapeBlocks indexes into m_Blocks.
		/// </summary>
		private void Start()
		{
			CreateBlocks ();

			ShapeBlocks ();
		}

		/// <summary>
		/// Reactivates every block, then cuts the shape again so a reset base matches a freshly
		/// created one.
		/// </summary>
		public void Reset()
		{
			// * Set all to on
			for (int iBlock = 0, iNumBlocks = m_Blocks.Count;
				iBlock < iNumBlocks;
				++iBlock)
			{
				GameObject xBlock = m_Blocks [iBlock];
				xBlock.SetActive (true);
			}

			ShapeBlocks ();
		}

		/// <summary>
		/// Notches the top two corners and a five-block gap at the bottom centre; TurnOffBlock
		/// skips any cell outside the grid, so narrow bases lose fewer blocks.
		/// </summary>
		void ShapeBlocks()
		{
			// * Turn off the top corners
			TurnOffBlock (0, m_Height - 1);
			TurnOffBlock (m_Width - 1, m_Height - 1);

			// * 5 blocks in centre of base
			TurnOffBlock (m_Width / 2, 0);
			// With m_Width 10 the gap covers columns 3 to 7.
			TurnOffBlock (m_Width / 2 - 1, 0);
			TurnOffBlock (m_Width / 2 + 1, 0);
			TurnOffBlock (m_Width / 2 - 2, 0);
			TurnOffBlock (m_Width / 2 + 2, 0);
		}

		void CreateBlocks()
		{
			// * How many blocks in total
			int iNumBlocksTotal = m_Width * m_Height;

			// * Create the container of blocks
			m_Blocks = new List<GameObject> (iNumBlocksTotal);

			// * Set up the collider which will be used for checking alien collisions
			float fColliderWidth = m_Width * m_BlockDim;
			// With m_BlockDim 0.1 and a 10 by 3 grid the collider is 1.0 by 0.3.
			float fColliderHeight = m_Height * m_BlockDim;

			m_MyBoxCollider.size = new Vector2 (fColliderWidth, fColliderHeight);

			// * Centre point in local space is (0,0,0)
			float fCentreShiftX = -0.5f * fColliderWidth;
			// Shifting by half the area puts the grid's centre on the base's local origin.
			float fCentreShiftY = -0.5f * fColliderHeight;

			Vector3 xBlockDimHalf = new Vector3 (0.5f * m_BlockDim, 0.5f * m_BlockDim, 0.0f);

			Vector3 xCurrPos = Vector3.zero;
			xCurrPos.y = fCentreShiftY;
			for (int iY = 0;
				iY < m_Height;
				++iY)
			{
				xCurrPos.x = fCentreShiftX;
				for (int iX = 0;
					iX < m_Width;
					++iX)
				{
					GameObject xNewBlock = Instantiate(m_BuildingBlock, Vector3.zero, Quaternion.identity, transform);
					// Adding half a block places each block's centre inside its cell rather than
					// on its corner.
					xNewBlock.transform.localPosition = xCurrPos + xBlockDimHalf;

					m_Blocks.Add (xNewBlock);

					xCurrPos.x += m_BlockDim;
				}
				xCurrPos.y += m_BlockDim;
			}
		}

		/// <summary>
		/// Turns off the first row of blocks the bullet overlaps, scanning up from the bottom for
		/// player bullets and down from the top for others; returns true if anything was removed.
		/// </summary>
		public bool OnBulletHit(SpaceInvadersBullet xBullet)
		{
			// * Calculate the grids that we need to check for intersections;
			// * We use the left and right of the bullet, and depending on whether this
			//   is a player buillet or not the bottom and top of the bullet
			float fBulletMinX = xBullet.GetLeftX();
			float fBulletMaxX = xBullet.GetRightX();

			// * We need this (and the half dims) in local space of the base
			float fBaseX = transform.localPosition.x;

			// * Make it local space
			float fBulletMinLocalX = fBulletMinX - fBaseX;
			// Both bullet X and base X are local positions, so this only lines up when bullet and
			// base share the same parent space.
			float fBulletMaxLocalX = fBulletMaxX - fBaseX;

			float fHalfAreaWidth = 0.5f * (m_Width * m_BlockDim);

			// Cell-space
			float fBulletMinCellX = fBulletMinLocalX + fHalfAreaWidth;
			fBulletMaxLocalX += fHalfAreaWidth;

			// The cast truncates toward zero, so a value just left of the grid still becomes
			// column 0 before the clamp.
			int iMinCellIndexX = (int) (fBulletMinCellX / m_BlockDim);
			int iMaxCellIndexX = (int) (fBulletMaxLocalX / m_BlockDim);

			// * Clamp
			iMinCellIndexX = Mathf.Clamp (iMinCellIndexX, 0, m_Width - 1);
			iMaxCellIndexX = Mathf.Clamp (iMaxCellIndexX, 0, m_Width - 1);

			// * Bullet coming in at top or bottom of base?
			int iMinCellIndexY = xBullet.m_IsPlayerBullet ? 0 : m_Height - 1;
			// Exclusive end values: m_Height for upward scans, -1 for downward, matching the !=
			// loop test.
			int iMaxCellIndexY = xBullet.m_IsPlayerBullet ? m_Height : -1;
			int iDirectionY = xBullet.m_IsPlayerBullet ? 1 : -1;

			// * Checking from top or from bottom of base
			for (int iCheckY = iMinCellIndexY;
				iCheckY != iMaxCellIndexY;
				iCheckY += iDirectionY)
			{
				int iIsTurnedOff = 0;
				for (int iCheckX = iMinCellIndexX;
					iCheckX <= iMaxCellIndexX;
					++iCheckX)
				{
					int iGridElementIndex = iCheckY * m_Width + iCheckX;

					GameObject xBlock = m_Blocks [iGridElementIndex];

					if (xBlock.activeSelf)
					{
						xBlock.SetActive (false);
						++iIsTurnedOff;
					}
				}

				// A row where every overlapped block is already off lets the bullet pass through
				// to the next row.
				if (iIsTurnedOff > 0)
				{
					// * Terminate early on first hit
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Out-of-range cells are ignored so shapes work on any grid size.
		/// </summary>
		void TurnOffBlock(int iX, int iY)
		{
			if (iX < 0
				|| iX >= m_Width
				|| iY < 0
				|| iY >= m_Height)
			{
				return;
			}

			int iBlockIndex = iY * m_Width + iX;
			GameObject xBlock = m_Blocks [iBlockIndex];
			if (xBlock.activeSelf)
			{
				xBlock.SetActive (false);
			}
		}

		/// <summary>
		/// Turns off every block under the alien's bounds, using world positions, unlike
		/// OnBulletHit.
		/// </summary>
		public void HandleCollisionWithAlien(SpaceInvadersAlien xAlien)
		{
			// * Calculate the blocks that have been hit by the aliens.

			// * Get min and max from the collider
			Vector2 xMin = xAlien.m_MyCollider.bounds.min;
			Vector2 xMax = xAlien.m_MyCollider.bounds.max;

			// * We need this (and the half dims) in local space of the base
			Vector2 xBasePos2D = new Vector2(transform.position.x, transform.position.y);

			// * Make it local space
			xMin -= xBasePos2D;
			xMax -= xBasePos2D;

			// * Base collider min/max
			Vector2 xHalfAreaDim = new Vector2( 0.5f * (m_Width * m_BlockDim), 0.5f * (m_Height * m_BlockDim) );

			// * Make it cell space
			xMin += xHalfAreaDim;
			xMax += xHalfAreaDim;

			int iMinCellIndexX = (int) (xMin.x / m_BlockDim);
			int iMaxCellIndexX = (int) (xMax.x / m_BlockDim);

			// Bounds wholly outside the base still clamp to edge cells, so any call removes at
			// least one active block if there is one there.
			int iMinCellIndexY = (int) (xMin.y / m_BlockDim);
			int iMaxCellIndexY = (int) (xMax.y / m_BlockDim);

			// * Clamp
			iMinCellIndexX = Mathf.Clamp (iMinCellIndexX, 0, m_Width - 1);
			iMaxCellIndexX = Mathf.Clamp (iMaxCellIndexX, 0, m_Width - 1);

			iMinCellIndexY = Mathf.Clamp (iMinCellIndexY, 0, m_Height - 1);
			iMaxCellIndexY = Mathf.Clamp (iMaxCellIndexY, 0, m_Height - 1);

			// * Turn off every block the alien overlaps
			for (int iCheckY = iMinCellIndexY;
				iCheckY <= iMaxCellIndexY;
				++iCheckY)
			{
				for (int iCheckX = iMinCellIndexX;
					iCheckX <= iMaxCellIndexX;
					++iCheckX)
				{
					int iGridElementIndex = iCheckY * m_Width + iCheckX;

					GameObject xBlock = m_Blocks [iGridElementIndex];

					if (xBlock.activeSelf)
					{
						xBlock.SetActive (false);
					}
				}
			}
		}
    }
}
