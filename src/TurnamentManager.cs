using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills first-round slots in array order and is ready to start only when every slot holds a player
/// and it has not started yet.
/// </summary>
public class TurnamentManager : MonoBehaviour
{
	[SerializeField] private TurnamentPlayers[] turnamentPlayers;
	private List<TurnamentPlayers> currentTurPlayers;

	public bool IsStarted { get; private set; }
	public bool IsReady => !IsStarted && currentTurPlayers != null && currentTurPlayers.Count == turnamentPlayers.Length * 2;

	public void Reset()
	{
		var players = GetComponentsInChildren<TurnamentPlayer>();
		foreach (var p in players)
			p.Reset();

		currentTurPlayers = new List<TurnamentPlayers>(0);
		IsStarted = false;
	}
	public void Add(string playerName, Texture playerTexture)
	{
		if (IsStarted)
			return;

		// Creates the list on the first Add, so callers need not call Reset first.
		if (currentTurPlayers == null)
			Reset();

		if (currentTurPlayers.Count == turnamentPlayers.Length * 2)
			return;

		// Each match takes two players, so the next free slot is in the match at half the current
		// count; players fill slots in the order they are added, and extra players are dropped once
		// all slots are full.
		var currTurPlayer = turnamentPlayers[currentTurPlayers.Count / 2];
		currTurPlayer.Set(playerName, playerTexture);
		currentTurPlayers.Add(currTurPlayer);
	}
	public void StartGame()
	{
		if (!IsReady)
			return;

		IsStarted = true;
	}
}
