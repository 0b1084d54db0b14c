/*
 * Builds a fixed four-round knockout bracket the first time the panel is enabled.
 * SetRosterBrackets adds one holder per round, widening the content by 675 units each time. Round
 * i gets 2^(3-i) blocks, so 8, 4, 2 and 1, for 15 blocks kept in creation order in blocks.
 * SetRosterTargets then links each pair of blocks to the user and opponent parts of the block they
 * feed into.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace PoolGame.UI.Home
{
    public class TournamentRosterPanel : HomeMenuPanel
    {
        [SerializeField] TournamentRosterBlock rosterBlockPrefab;
        [SerializeField] TournamentRosterHolder rosterHolderPrefab;
        [SerializeField] RectTransform content;
        [Header("UI")]
        [SerializeField] TextMeshProUGUI tournamentNameText;

        private List<TournamentRosterBlock> blocks = new List<TournamentRosterBlock>();


        private void SetRosterBrackets()
        {
            int roundCount = 4;
            for (int i = 0; i < roundCount; i++)
            {
                content.sizeDelta += new Vector2(675f, 0);
                var holder = Instantiate(rosterHolderPrefab, content);

                // Blocks per round halve each round: for i = 0..3 this gives 8, 4, 2, 1.
                float block = Mathf.Pow(2, roundCount - i - 1);
                for (int j = 0; j < block; j++)
                {
                    var block2 = Instantiate(rosterBlockPrefab, holder.Content);
                    blocks.Add(block2);
                    content.sizeDelta += new Vector2(0, 0);
                }
            }

            SetRosterTargets(roundCount);
        }
        /// <summary>
        /// Traced for 15 blocks, the first outer pass already links everything: blocks 2k and 2k+1
        /// feed the user and opponent parts of block 8+k, for k = 0..6. For example, blocks 12 and
        /// 13 feed the final block 14. The later passes stop at their first check.
        /// </summary>
        private void SetRosterTargets(int numOfRounds)
        {
            int blockIndex = 0;
            int targetBlockIndex = 0;
            for (int i = 0; i < numOfRounds - 1; i++)
            {
                int parent = (int)Mathf.Pow(2, (numOfRounds - i - 1));
                targetBlockIndex += parent;

                for (int j = 0; j < parent; j++)
                {
                    Debug.Log("targetBlockIndex: " + targetBlockIndex.ToString() + "blocks length: " + blocks.Count.ToString());
                    Debug.Log("Bracket Count: " + parent.ToString() + " Bracket Index: " + j.ToString());
                    int sourceIndex = targetBlockIndex + j;

                    Debug.Log("Block Index: " + blockIndex.ToString() + " Source Index: " + sourceIndex.ToString());
                    // The loop stops when the source would run past the last block, or when the
                    // pair would reach the final block, which feeds nothing.
                    if (sourceIndex >= blocks.Count) break;
                    var sourceBlock = blocks[sourceIndex].UserPart;
                    if (blockIndex + 1 >= blocks.Count - 1) break;
                    blocks[blockIndex].SetTargetBlock(sourceBlock);
                    sourceBlock = blocks[sourceIndex].OpponentPart;
                    blocks[blockIndex + 1].SetTargetBlock(sourceBlock);

                    blockIndex += 2;
                }
            }
        }

        /// <summary>
        /// The bracket is built on the first enable only; a later enable shows the same one.
        /// </summary>
        private void OnEnable()
        {
            // blocks is filled only by the build, so an empty list marks the bracket as not built
            // yet.
            if (blocks.Count == 0)
                SetRosterBrackets();
        }
    }
}
