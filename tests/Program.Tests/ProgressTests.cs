using System.Linq;
using Firebase.Firestore;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class ProgressTests : TestGame
    {
        const string Panel = "PersistentUI/Canvas/QuestPanel";

        /// <summary>The document at collection/document/... as the store holds it now.</summary>
        static DocumentSnapshot Doc(params string[] path)
        {
            var doc = FirebaseManager.Instance.FirebaseDb.Collection(path[0]).Document(path[1]);
            for (int i = 2; i < path.Length; i += 2) doc = doc.Collection(path[i]).Document(path[i + 1]);
            return Wait(doc.GetSnapshotAsync());
        }
        static T Wait<T>(System.Threading.Tasks.Task<T> task) { Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 10)); return task.Result; }

        /// <summary>Runs frames until cond holds, for awaits on real time (Task.Delay).</summary>
        static bool RealTime(System.Func<bool> cond) => System.Threading.SpinWait.SpinUntil(() => { EngineLoop.Step(); return cond(); }, 5000);

        [Fact]
        public void AQuestCompletedInAGameIsClaimedForItsXP()
        {
            SignUpAndLogIn("ann");
            Assert.True(EngineLoop.RunUntil(() => QuestManager.instance.quests.Count == 2, 10));
            Play("wait 1", "click UI/MainCanvas/HomeMenu/QuestsButton", "wait 1");
            var screen = Screen();
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/QuestTitle: Arcade Champion", screen);
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/StatusText: Not Started:", screen);
            // The arcade card's Play Now (its SELECT button's call) opens the pool hall with pool active.
            QuestUIManager.instance.allQuestCards[1].SelectQuestCard();
            Play("click " + Panel + "/PlayNowButton", "wait 5");
            Assert.Contains("Scene: Pool Hall Interior", Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("ActiveGame"));
            // Three arcade wins there (the pool game's calls) complete the arcade quest, which is saved.
            for (int i = 0; i < 3; i++) QuestManager.instance.UpdateArcadeWinsQuestProgression();
            Play("wait 2");
            Assert.Contains("QuestNotifier(Clone)/Quest Progress: Progress: 100.00%", Screen());
            var uid = AuthManager.Instance.User.UserId;
            Assert.True(Doc("QuestSaves", uid, "QuestSaveData", "Arcade Champion").ConvertTo<QuestData>().IsCompleted);
            // On the quest panel (as the rooms' menu opens it) the quest waits for its claim; claiming pays 5000 XP.
            GameObject.Find("PersistentUI/Canvas").transform.Find("QuestPanel").gameObject.SetActive(true);
            Play("wait 1");
            QuestUIManager.instance.allQuestCards[1].SelectQuestCard();
            Assert.Contains(Panel + "/QuestView/QuestCard(Clone)/StatusText: Reward Waiting!", Screen());
            int xp = AccountProfile.instance.PlayerStats.PlayerXP;
            Play("click " + Panel + "/ClaimButton", "wait 2");
            Assert.Contains("Reward Received: XP Successfully Claimed!", Screen());
            Assert.True(Doc("QuestSaves", uid, "QuestSaveData", "Arcade Champion").ConvertTo<QuestData>().IsClaimCompleted);
            // The XP comes a real second later (Task.Delay); the award fails to redraw the XP bar here (PlayerProfileUI stays in Home).
            Assert.True(RealTime(() => AccountProfile.instance.PlayerStats.PlayerXP == xp + 5000));
        }
    }
}
