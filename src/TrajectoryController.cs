/*
 * Holds references and settings for a trajectory preview: the tracked balls, the cue and target
 * balls, scene handles with their physics scenes, and an iteration count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BallPool;
using BallPool.Mechanics;

public class TrajectoryController : MonoBehaviour
{
    [HideInInspector]
    public Vector3 applyForce;
    public float pivotAngle;
    public List<BallListener> allBalls;
    public BallListener TargetBall;
    public BallListener CueBall;
    public Vector3 Collidedforce;
    Scene mainScene;
    Scene trajectoryScene;
    PhysicsScene trajectoryPhysicsScene;
    PhysicsScene mainScenePhysics;
    public ShotController shotcontroller;
    public PhysicsManager physicsManager;

    public float physicsTimescale = 1f;

    [HideInInspector]
    public static string hiddenSceneName = "TrajectoryScene";

    [Range(10, 500)]
    public int simIterations = 250;
}
