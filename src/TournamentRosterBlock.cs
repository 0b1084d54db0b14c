/*
 * Displays one tournament match block and draws bracket connectors toward another block.
 * SetTournamentRoster looks up both players by ID in TournamentRosterManager's user list and fills
 * in their level, name and a photo loaded in the background, or "No Opponent" when an ID has no
 * match. It then shows the blocker over the loser when a winner is recorded. SetTargetBlock stores
 * the next block and builds, for each line renderer, a chain of three sized UI segments along an
 * elbow path to it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRosterBlock : MonoBehaviour
{
    [Header("User UI")]
    public Transform UserPart;
    [SerializeField] private TextMeshProUGUI userLevelText;
    [SerializeField] private RawImage userImage;
    [SerializeField] private TextMeshProUGUI userNameText;
    [SerializeField] private GameObject userBlockerPart;

    [Header("Opponent UI")]
    public Transform OpponentPart;
    [SerializeField] private TextMeshProUGUI opponentLevelText;
    [SerializeField] private RawImage opponentImage;
    [SerializeField] private TextMeshProUGUI opponentNameText;
    [SerializeField] private GameObject opponentBlockerPart;

    [Header("Other UI")]
    [SerializeField] private Button[] spectateButtons;
    [SerializeField] private LineRenderer[] lineRenderers;
    [SerializeField] private GameObject linePrefab;
    public Transform targetBlock;

    public void SetTournamentRoster(TournamentRosterData rosterData)
    {
        // Find returns null when no user has the ID, which selects the placeholder branch.
        var userData = TournamentRosterManager.Instance.UserDatas.Find(x => x.UserID == rosterData.UserID);
        if (userData != null)
        {
            userLevelText.text = userData.UserLevel.ToString();
            userNameText.text = userData.UserName;
            StartCoroutine(DatabaseManager.instance.GetPhotos(userData.UserID, ".jpeg", (texture) => { userImage.texture = texture; }));
        }
        else
        {
            userLevelText.text = "";
            userNameText.text = "No Opponent";
        }

        var opponentData = TournamentRosterManager.Instance.UserDatas.Find(x => x.UserID == rosterData.OpponentID);
        if (opponentData != null)
		{
            opponentLevelText.text = opponentData.UserLevel.ToString();
            opponentNameText.text = opponentData.UserName;
            StartCoroutine(DatabaseManager.instance.GetPhotos(opponentData.UserID, ".jpeg", (texture) => { opponentImage.texture = texture; }));
        }
        else
        {
            opponentLevelText.text = "";
            opponentNameText.text = "No Opponent";
        }


        // Blockers are only activated here; when WinnerID matches neither player, both are left as
        // they were.
        if (rosterData.WinnerID == rosterData.UserID)
        {
            opponentBlockerPart.SetActive(true);
        }
        else if (rosterData.WinnerID == rosterData.OpponentID)
        {
            userBlockerPart.SetActive(true);
        }

    }

    public void SetTargetBlock(Transform targetBlock) {
        this.targetBlock = targetBlock;
        SetLineRenderers();
    }

    private void SetLineRenderers() {
        if (targetBlock == null) {
            return;
        }
        StartCoroutine(SetLinesCO());
    }

    private IEnumerator SetLinesCO() {
        // Waits two seconds and then until the block is active in the hierarchy before reading
        // world positions.
        yield return new WaitForSeconds(2f);
        yield return new WaitUntil(() => gameObject.activeInHierarchy);

        for (int i = 0; i < lineRenderers.Length; i++)
        {
            Transform lineTransform = lineRenderers[i].transform;
            float distance = targetBlock.position.x - lineTransform.position.x;
            Debug.Log("Distance: " + distance);
            Debug.Log("lineRenderers[i].transform.localToWorldMatrix: " + lineRenderers[i].transform.localToWorldMatrix);
            Debug.Log("lineRenderers[i].transform.worldToLocalMatrix: " + lineRenderers[i].transform.worldToLocalMatrix);
            Debug.Log("lineTransform: " + lineRenderers[i].transform.position);
            Debug.Log("targetBlock.position: " + targetBlock.position);
            Debug.Break();

            // This is an elbow path in world space: the start, halfway across at the start height,
            // halfway across at the target height, then the target, all at the line's z. Example:
            // a line at (0,0) and a target at (100,40) give (0,0), (50,0), (50,40), (100,40).
            Vector3[] points = new Vector3[]
            {
                lineTransform.position,
                new Vector3(lineTransform.position.x + distance / 2f, lineTransform.position.y, lineTransform.position.z),
                new Vector3(lineTransform.position.x + distance / 2f, targetBlock.position.y, lineTransform.position.z),
                new Vector3(targetBlock.transform.position.x, targetBlock.transform.position.y, lineTransform.position.z)
            };

            Transform parent = lineRenderers[i].transform;
            // Each segment is parented to the previous one, so the three pieces form a chain under
            // the line renderer's transform.
            for (int j = 0; j < 3; j++)
            {
                GameObject segment = Instantiate(linePrefab, parent);
                parent = segment.transform;
                RectTransform segmentRect = segment.GetComponent<RectTransform>();
                // A horizontal step becomes a bar 50 tall and as wide as the gap; a vertical step
                // becomes a bar 50 wide and as tall as the gap. In the example the sizes are
                // 50x50, 50x40 and 50x50. For a zero-length step both tests pass and the later one
                // wins, giving 50x0.
                Vector3 range = points[j] - points[j + 1];
                Debug.Log("position" + j + ": " + points[j] + " position" + (j + 1) + ": " + points[j + 1] + "range: " + range);

                float height = 0f;
                float width = 0f;
                if (range.y == 0f)
                {
                    height = 50f;
                    width = Mathf.Abs(range.x);
                }
                if (range.x == 0f)
                {
                    width = 50f;
                    height = Mathf.Abs(range.y);
                }
                segmentRect.sizeDelta = new Vector2(width, height);
                segment.SetActive(true);
            }
        }
    }
}
