/*
 * Turns named game events into XP or token rewards for pool and golf. A named reward is looked up
 * in the GameModeSettings lists, rolled into a Reward scaled by the wager-based multiplier and
 * queued in latestRewards. When the matching shot-ended event fires, only the queued reward with
 * the highest XP is shown and granted, then the queue is cleared. Scene changes clear the queue
 * and recompute the multipliers. Static helpers derive the house fee, token bonus and XP bonus
 * from equipped item metadata.
 */
using BallPool;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RewardManager : MonoBehaviour
{
    public static RewardManager instance;
    public List<Reward> latestRewards;
    private GameController gameController;
    /// <summary>
    /// Scales pool XP: 2 for online matches, 1 otherwise; set only on entering a scene named Pool,
    /// and 0 until one has loaded.
    /// </summary>
    private int pvpMultiplier;
    /// <summary>
    /// Scale applied to base XP when a reward is created; set by GetXpMultiplier on entering a golf
    /// or pool scene.
    /// </summary>
    private float xpMultiplier;
    private string properSceneName;
    private void Awake() 
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}

		instance = this;
		DontDestroyOnLoad(this);
		latestRewards = new List<Reward>();

		SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
	}

	private void SceneManager_activeSceneChanged(Scene destroyedScene, Scene loadedScene)
	{
		// Rewards queued in one scene are dropped so a shot in the next scene cannot grant them.
		ResetManager();

		properSceneName = VersionIdentifier.GetProperSceneName(loadedScene);

		if (properSceneName == "Pool")
		{
			pvpMultiplier = ModeSelector.MatchType == MatchTypeSelected.online ? 2 : 1;
		}

        // Any scene name containing Golf matches, while Pool must match exactly.
        if (properSceneName.Contains("Golf") || properSceneName == "Pool")
        {
            GetXpMultiplier();
        }
    }

	public void ResetManager()
	{
		latestRewards.Clear();
	}
    public void Subscribe()
    {
            if (BallPoolGameManager.Instance != null)
            {
                BallPoolGameManager.Instance.OnShotEnded += BallPoolGameManager_OnShotEnded;
            }
    }
    public void Unsubscribe()
    {
        if (BallPoolGameManager.Instance != null)
        {
            BallPoolGameManager.Instance.OnShotEnded -= BallPoolGameManager_OnShotEnded;
        }
    }
    public void SubscribeMoveBallShotEnded()
    {
        if (gameController == null)
        {
             gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        }
        // Each call adds another subscription, so pair it with UnsubscribeMoveBallShotEnded.
        gameController.GetMoveBall().CalcRewardsOnShotEnded += GolfMoveBall_OnShotEnded;
    }
    public void UnsubscribeMoveBallShotEnded()
    {
        if (gameController == null)
        {
            gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        }
        gameController.GetMoveBall().CalcRewardsOnShotEnded -= GolfMoveBall_OnShotEnded;
    }
    private void BallPoolGameManager_OnShotEnded()
    {
        if (latestRewards == null || latestRewards.Count == 0) return;

        // An invalid shot forfeits everything queued during it.
        if (!BallPoolGameManager.Instance.IsLastShotValid())
        {
            latestRewards.Clear();
            return;
        }

        // Only the highest-XP reward of the shot counts, e.g. of 30 and 40 XP the 40 is kept, and
        // an online match doubles it to 80.
        Reward mostExpensiveReward = FindMostExpensiveReward();
        mostExpensiveReward.Xp *= pvpMultiplier;

        if(AccountProfile.instance.CanReceiveXpOrLevelUp())
        {
			ShowPoolPlayerRewards(mostExpensiveReward);
			GetPlayerReward(mostExpensiveReward);
		}
        
        // Cleared even when the account cannot receive XP, so the rewards are discarded rather
        // than carried to the next shot.
        latestRewards.Clear();
    }

	private void GolfMoveBall_OnShotEnded()
	{
		if (latestRewards == null || latestRewards.Count == 0) return;

		Reward mostExpensiveReward = FindMostExpensiveReward();

        if (AccountProfile.instance.CanReceiveXpOrLevelUp())
        {
			ShowGolfPlayerRewards(mostExpensiveReward);
			GetPlayerReward(mostExpensiveReward);
		}
        
		latestRewards.Clear();
	}

	/// <summary>
	/// Linear scan for the highest Xp; ties keep the earliest queued reward because the comparison
	/// is strict. Index 0 is read unguarded, so callers first check that the list is not empty.
	/// </summary>
	private Reward FindMostExpensiveReward()
	{
		int highest = latestRewards[0].Xp;
		Reward mostExpensiveReward = latestRewards[0];

		for (int i = 1; i < latestRewards.Count; i++)
		{
			if (latestRewards[i].Xp > highest)
			{
				highest = latestRewards[i].Xp;
				mostExpensiveReward = latestRewards[i];
			}
		}

		return mostExpensiveReward;
	}

	/// <summary>
	/// Queues one rolled reward from the first settings entry whose RewardName equals the enum
	/// name; an unmatched name queues nothing. With willShowDirectly, every queued reward, not only
	/// the new one, is shown and granted at once and the queue is emptied, skipping the shot-ended
	/// selection.
	/// </summary>
	public void GetGolfRewardsbyname(GolfGameRewardNames rewards , bool willShowDirectly = false)
	{
		foreach (GolfGameRewardsType r in GameModeSettings.instance.GolfGameRewardsList)
		{
			if (r.RewardName == rewards.ToString())
			{
				SetGolfReward(r);
				break;
			}
		}

		if (willShowDirectly)
		{
			for (int i = 0; i < latestRewards.Count; i++)
			{
				if(AccountProfile.instance.CanReceiveXpOrLevelUp())
				{
					ShowGolfPlayerRewards(latestRewards[i]);
					GetPlayerReward(latestRewards[i]);
				}
			}
			latestRewards.Clear();
		}
	}

	public void GetPoolRewardsbyname(PoolGameRewardNames rewards , bool willShowDirectly = false)
	{
		foreach (PoolGameRewardsType r in GameModeSettings.instance.PoolGameRewardsList)
		{
			if (r.RewardName == rewards.ToString())
			{
				SetPoolReward(r);
				break;
			}
		}

		if (willShowDirectly)
		{
			for (int i = 0; i < latestRewards.Count; i++)
			{
				if(AccountProfile.instance.CanReceiveXpOrLevelUp())
				{
					// Scaled here because these rewards skip BallPoolGameManager_OnShotEnded,
					// where the multiplier is otherwise applied.
					latestRewards[i].Xp *= pvpMultiplier;
					ShowPoolPlayerRewards(latestRewards[i]);
					GetPlayerReward(latestRewards[i]);
				}
			}
			latestRewards.Clear();
		}
	}

	private void SetGolfReward(GolfGameRewardsType rewards)
	{
		Reward reward = new Reward();

		// Reseeds Unity's global generator from the current millisecond (0 to 999) before each
		// roll, which also resets the sequence for any other code drawing from it.
		Random.InitState(System.DateTime.Now.Millisecond);
		int number = Random.Range(0, 100);

		// Range(0, 100) yields 0 to 99, so an XpWinPercentage of 70 makes XP win on rolls 0 to 69,
		// 70 of 100 outcomes; a reward with zero tokens is forced to XP just below.
		reward.IsXp = GameModeSettings.instance.PercentageWinChance.XpWinPercentage > number;
		// Truncates toward zero: 15 base XP at multiplier 1.25 gives 18.75 and stores 18.
		reward.Xp = (int)(rewards.XP * xpMultiplier);
		reward.Message = rewards.Message;
		reward.Tokens = rewards.Tokens;

		if(reward.Tokens == 0) 
		{
			reward.IsXp = true;
		}

		latestRewards.Add(reward);
	}

	private void SetPoolReward(PoolGameRewardsType rewards)
	{
		Reward reward = new Reward();

		Random.InitState(System.DateTime.Now.Millisecond);
		int number = Random.Range(0, 100);

		reward.IsXp = GameModeSettings.instance.PercentageWinChance.XpWinPercentage > number;
		reward.Xp = (int)(rewards.XP * xpMultiplier);
		reward.Message = rewards.Message;
		reward.Tokens = rewards.Tokens;

        if (reward.Tokens == 0)
        {
            reward.IsXp = true;
        }

        latestRewards.Add(reward);
	}

	/// <summary>
	/// Exactly one payout happens: XP goes to the session total and the profile, tokens only to the
	/// session total.
	/// </summary>
	private void GetPlayerReward(Reward reward)
	{
		if (reward.IsXp)
		{
			GameModeSettings.instance.GainedXp += reward.Xp;
            AccountProfile.instance.AddStats(reward.Xp);
		}
		else
		{
			GameModeSettings.instance.GainedTokens += reward.Tokens;
		}
	}

	public void ShowGolfPlayerRewards(Reward reward)
	{
		// Uses the cached gameController, which only the golf subscribe methods assign.
		gameController.GetScoreManager().DisplayRewardMessage(reward);
	}

	public void ShowPoolPlayerRewards(Reward reward)
	{
		GameUIController.Instance.AddReward(reward);
	}

	public void ShowPlayerLostReward(Reward reward)
	{
	}

    /// <summary>
    /// Wager bands set the multiplier, e.g. a wager of 75 falls in 50 to 149 and gives 1.5.
    /// Non-online play caps at 3 for any wager of 600 or more, while online play keeps rising to
    /// 7.5 from 10000 up. A negative wager matches no band and keeps the previous value.
    /// </summary>
    private void GetXpMultiplier()
    {
        if (GameModeSettings.instance.WagerAmount == 0)
        {
            xpMultiplier = 1;
        }

        if (GameModeSettings.instance.WagerAmount >= 1 && GameModeSettings.instance.WagerAmount < 50)
        {
            xpMultiplier = 1.25f;
        }

        if (GameModeSettings.instance.WagerAmount >= 50 && GameModeSettings.instance.WagerAmount < 150)
        {
            xpMultiplier = 1.50f;
        }

        if (GameModeSettings.instance.WagerAmount >= 150 && GameModeSettings.instance.WagerAmount < 300)
        {
            xpMultiplier = 1.75f;
        }

        if (GameModeSettings.instance.WagerAmount >= 300 && GameModeSettings.instance.WagerAmount < 450)
        {
            xpMultiplier = 2;
        }

        if (GameModeSettings.instance.WagerAmount >= 450 && GameModeSettings.instance.WagerAmount < 600)
        {
            xpMultiplier = 2.50f;
        }
        if (ModeSelector.MatchType != MatchTypeSelected.online)
        {
            if (GameModeSettings.instance.WagerAmount >= 600)
            {
                xpMultiplier = 3f;
            }
        }        

        if (ModeSelector.MatchType == MatchTypeSelected.online)
        {
            if (GameModeSettings.instance.WagerAmount >= 600 && GameModeSettings.instance.WagerAmount < 1000)
            {
                xpMultiplier = 3f;
            }

            if (GameModeSettings.instance.WagerAmount >= 1000 && GameModeSettings.instance.WagerAmount < 2000)
            {
                xpMultiplier = 3.5f;
            }

            if (GameModeSettings.instance.WagerAmount >= 2000 && GameModeSettings.instance.WagerAmount < 4000)
            {
                xpMultiplier = 4f;
            }

            if (GameModeSettings.instance.WagerAmount >= 4000 && GameModeSettings.instance.WagerAmount < 6000)
            {
                xpMultiplier = 5f;
            }

            if (GameModeSettings.instance.WagerAmount >= 6000 && GameModeSettings.instance.WagerAmount < 8000)
            {
                xpMultiplier = 6f;
            }

            if (GameModeSettings.instance.WagerAmount >= 8000 && GameModeSettings.instance.WagerAmount < 10000)
            {
                xpMultiplier = 7f;
            }

            if (GameModeSettings.instance.WagerAmount >= 10000)
            {
                xpMultiplier = 7.5f;
            }
        }
        
    }

    /// <summary>
    /// Only positive amounts are passed on to BlockchainApi.instance.PlayerGrindTokenWin and
    /// yielded from this coroutine.
    /// </summary>
    public IEnumerator GetRewardTokenCO(float tokenAmount)
    {
        if (tokenAmount > 0)
        {
            yield return BlockchainApi.instance.PlayerGrindTokenWin(tokenAmount);
        }
    }

    /// <summary>
    /// Reduces the 5% base by the avatar's rake_discount percentage: a discount of 20 gives 0.05 -
    /// 0.05 × 0.2 = 0.04. No metadata or a non-positive discount leaves 0.05.
    /// </summary>
    public static float GetHouseFee()
    {
        var avatarNFT = InventoryManager.Instance.CurrentAvatar;
        //default = 5%
        float rakePercentage = 0f;
        float fee = 0.05f;

        if (avatarNFT.metadata != null)
        {
            if ((float)avatarNFT.metadata["rake_discount"] > 0)
            {
                rakePercentage = (float)avatarNFT.metadata["rake_discount"];
            }
        }

        if (rakePercentage > 0)
        {
            fee -= fee * (rakePercentage / 100);
        }

        return fee;
    }

    /// <summary>
    /// Returns only the extra tokens, not the total: with grind_bonus 10, 200 tokens give a bonus
    /// of 20.
    /// </summary>
    public static float GetTokenBonus(float tokenAmount)
    {
        var avatarNFT = InventoryManager.Instance.CurrentAvatar;
        float yieldPercentage = 0f;
        float bonusTokens = 0;

        if (avatarNFT.metadata != null)
        {
            if ((float)avatarNFT.metadata["grind_bonus"] > 0)
            {
                yieldPercentage = (float)avatarNFT.metadata["grind_bonus"];
            }
        }

        if (yieldPercentage > 0)
        {
            bonusTokens = tokenAmount * (yieldPercentage / 100);
        }

        return bonusTokens;
    }

    /// <summary>
    /// Sums the chip's yieldbonus and the avatar's yield_bonus, rounds xp times that sum over 100,
    /// records the bonus on the profile and returns it; e.g. 5 plus 10 on 100 XP gives 15. Returns
    /// 0 without touching the profile when the account cannot receive XP.
    /// </summary>
    public static int GetXPBonus(int xp)
	{
        if(!AccountProfile.instance.CanReceiveXpOrLevelUp())
        {
            return 0;
        }

        var xpChipNFT = InventoryManager.Instance.CurrentNFTChip;
        var avatarNFT = InventoryManager.Instance.CurrentAvatar;
        float yieldPercentage = 0f;
        int bonusXp = 0;

        if (xpChipNFT.metadata != null)
        {
            if ((float)xpChipNFT.metadata["yieldbonus"] > 0)
            {
                yieldPercentage += (float)xpChipNFT.metadata["yieldbonus"];
            }
        }

        if (avatarNFT.metadata != null)
        {
            if ((float)avatarNFT.metadata["yield_bonus"] > 0)
            {
                yieldPercentage += (float)avatarNFT.metadata["yield_bonus"];
            }
        }

        if (yieldPercentage > 0)
        {
            bonusXp = Mathf.RoundToInt(xp * (yieldPercentage / 100));
            AccountProfile.instance.AddStats(bonusXp);
        }

        return bonusXp;


    }
}
