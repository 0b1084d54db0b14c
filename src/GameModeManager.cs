/*
 * Sets up the driving range for the selected match type when the scene starts. Start reads
 * ModeSelector and calls at most one Init method. Each Init clears all targets through the
 * GameController, enables its own targets or manager, and sets whether the scoreboard is visible.
 * The non-Par 3 modes also fix the club to index 0, turn off the camera animator and activate
 * their terrain object.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class GameModeManager : MonoBehaviour
{
    private GameController gameController;

    /// <summary>
    /// Terrain roots are assigned in the inspector. Each Init activates only its own terrain and
    /// does not deactivate the others.
    /// </summary>
    [SerializeField] private GameObject practiceTerrain;
    [SerializeField] private GameObject targetGolfTerrain;
    [SerializeField] private GameObject shrinkingHolesTerrain;
    [SerializeField] private GameObject yardWideTerrain;
    
    
    void Start()
    {
        // Found by name in Start, so the "Game Controller" object must be active when this runs.
        gameController = GameObject.Find("Game Controller").GetComponent<GameController>();
        
        if (ModeSelector.MatchType == MatchTypeSelected.Practice)
        {
            InitPracticeMode();
            return;
        }

        // Arcade sub-modes are tested in this order: target golf, shrinking holes, yard wide, Par
        // 3. The first match wins, and an arcade type that matches none leaves the scene
        // uninitialized.
        if (ModeSelector.MatchType == MatchTypeSelected.Arcade)
        {
            if (ModeSelector.IsArcadeTargetGolfMode())
            {
                InitTargetGolf();
                return;
            }
            
            if (ModeSelector.IsArcadeShrinkingHolesMode())
            {
                InitShrinkingHoles();
                return;
            }

            if (ModeSelector.IsArcadeYardWideMode())
            {
                InitYardWide();
                return;
            }

            if (ModeSelector.IsArcadePar3Mode())
            {
                InitPar3();
                return;
            }
        }
        else
        {
            // Any match type other than Practice or Arcade falls back to target golf.
            InitTargetGolf();
        }
    }

    private void InitPracticeMode()
    {
        gameController.GetTargetsManager().DisableAllTargets();
        gameController.GetTargetsManager().EnablePracticeTargets();
        gameController.GetUIManager().scoreboard.SetActive(false);
        gameController.GetClubManager().HardSetCurrentClub(0);
        gameController.GetCameraAnimator().enabled = false;

        practiceTerrain.SetActive(true);
    }

    private void InitTargetGolf()
    {
        gameController.GetTargetsManager().DisableAllTargets();
        gameController.GetTargetsManager().EnableTargetGolfTargets();
        gameController.GetUIManager().scoreboard.SetActive(true);
        gameController.GetClubManager().HardSetCurrentClub(0);
        gameController.GetCameraAnimator().enabled = false;
        
        targetGolfTerrain.SetActive(true);
    }

    private void InitShrinkingHoles()
    {
        gameController.GetTargetsManager().DisableAllTargets();
        gameController.GetTargetsManager().EnableShrinkingHoleTargets();
        gameController.GetUIManager().scoreboard.SetActive(true);
        gameController.GetClubManager().HardSetCurrentClub(0);
        gameController.GetCameraAnimator().enabled = false;
        
        shrinkingHolesTerrain.SetActive(true);
    }

    private void InitYardWide()
    {
        gameController.GetTargetsManager().DisableAllTargets();
        gameController.GetTargetsManager().EnableYardWideTargets();
        gameController.GetUIManager().scoreboard.SetActive(true);
        gameController.GetClubManager().HardSetCurrentClub(0);
        gameController.GetCameraAnimator().enabled = false;
        
        yardWideTerrain.SetActive(true);
    }

    /// <summary>
    /// Par 3 only disables the generic targets, enables the Par3Manager component and hides the
    /// scoreboard. The club, camera animator and terrain are left untouched.
    /// </summary>
    private void InitPar3()
    {
        gameController.GetTargetsManager().DisableAllTargets();
        gameController.GetPar3Manager().enabled = true;
        gameController.GetUIManager().scoreboard.SetActive(false);
    }
}
