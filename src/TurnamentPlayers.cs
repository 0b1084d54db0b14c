/*
 * Holds a match of two player slots plus a linked TurnamentPlayers. Setting fills player1 first
 * and then always writes player2, so a third set overwrites player2. SetToParent copies a player
 * into the linked match by the same rule.
 */
using UnityEngine;

public class TurnamentPlayers : MonoBehaviour
{
	[SerializeField] private TurnamentPlayer player1;
	[SerializeField] private TurnamentPlayer player2;
	[SerializeField] private TurnamentPlayers turnamentPlayers;

	public void SetToParent(TurnamentPlayer player)
	{
		turnamentPlayers.Set(player);
	}
	private void Set(TurnamentPlayer player)
	{
		if (!player1.isFull)
		{
			player1.Set(player);
			return;
		}

		player2.Set(player);
	}

	public void Set(string playerName, Texture image)
	{
		if (!player1.isFull)
		{
			player1.Set(playerName, image);
			return;
		}

		player2.Set(playerName, image);
	}
}
