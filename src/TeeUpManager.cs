/*
 * Puts the ball back at the start position, either on a visible tee raised 0.03 units or on the
 * ground with the tee hidden, as chosen by the flag SetShouldTee stores; ResetBallAndCheckTee
 * applies it. Awake expects a GameController two levels up with a
 * BallAndPlayerStartPos/GolfBallTee child path.
 */
using UnityEngine;

public class TeeUpManager : MonoBehaviour
{
    private GameController gameController;
    private Transform ballStartPos;
    private Transform golfBallTee;

    private bool shouldTee;


    void Awake()
    {
        gameController = transform.parent.parent.GetComponent<GameController>();
        ballStartPos = gameController.transform.Find("BallAndPlayerStartPos");
        golfBallTee = ballStartPos.Find("GolfBallTee");
    }

    public void SetShouldTee(bool teeOrNot)
    {
        shouldTee = teeOrNot;
    }

    public void ResetBallAndCheckTee()
    {
        if (shouldTee)
            TeeGolfBall();
        else if(!shouldTee)
            UnTeeGolfBall();
    }

    void TeeGolfBall()
    {
        golfBallTee.gameObject.SetActive(true);
        gameController.GetMoveBall().transform.position = ballStartPos.position + new Vector3(0f, .03f, 0f);
    }

    void UnTeeGolfBall()
    {
        golfBallTee.gameObject.SetActive(false);
        gameController.GetMoveBall().transform.position = ballStartPos.position;
    }
}
