/*
 * Sets up a decal-based aim line for two play modes. In Arcade par-3 mode, Awake limits the par-3
 * and third-hole decals to the Default, Water and SeeThrough layers. SetPar3AimLine then uses the
 * selected hole and the active scene to set the line's length and the aim arrow's placement. In
 * other modes, Awake limits the target decal to InTheMoney and SeeThrough, moves the pivot forward
 * and shows it, and SetLength stretches it for each club. ToggleBetweenAimLineAndArrow swaps the
 * par-3 line and the arrow, and only acts in par-3 mode.
 */
using ch.sycoforge.Decal;
using UnityEngine;
using UnityEngine.SceneManagement;

///<summary>
/// Creates the AimLine for Arcade and Geo golf
///</summary>
public class AimLine : MonoBehaviour
{
    public GameObject par3AimLine;
    
    public GameObject thirdHoleAimLine;
    
    public GameObject targetAimLine;

    public GameObject aimArrow;

    /// <summary>
    /// LayerMask.GetMask turns these names into a bitmask in Awake, so the target decal projects
    /// only onto those layers.
    /// </summary>
    private readonly string[] layerMasks1 = new[] { "InTheMoney", "SeeThrough" };

    /// <summary>
    /// Both par-3 decals share this mask, so they also draw on Default and Water surfaces.
    /// </summary>
    private readonly string[] layerMasks2 = new[] { "Default", "Water", "SeeThrough" };

    private EasyDecal par3Decal;
    
    private EasyDecal thirdHoleDecal;

    private Vector3 aimArrowPosition;

    private Vector3 aimArrowScale;

    /// <summary>
    /// Read from PlayerPrefs on each SetPar3AimLine call; only the values 0, 1 and 2 select a hole
    /// below.
    /// </summary>
    private int par3HoleSelected;

    private float pivotPositionX;

    /// <summary>
    /// Written to this transform's local Z scale, so it sets how far the par-3 line reaches. For
    /// example, Heretic Course hole 0 gives a length of 155.
    /// </summary>
    private float pivotScaleZ;

    private void Awake()
        {
            if(ModeSelector.IsArcadePar3Mode())
            {
                par3Decal = par3AimLine.GetComponent<EasyDecal>();
                par3Decal.Mask = LayerMask.GetMask(layerMasks2);
                
                thirdHoleDecal = thirdHoleAimLine.GetComponent<EasyDecal>();
                thirdHoleDecal.Mask = LayerMask.GetMask(layerMasks2);
            }
            else
            {
                var aimline = targetAimLine.GetComponent<EasyDecal>();
                aimline.Mask = LayerMask.GetMask(layerMasks1);
                
                // Only this branch places and shows a line during Awake; par-3 lines stay hidden
                // until SetPar3AimLine runs.
                SetTargetAimLine();
            }
        }

    private void SetTargetAimLine()
        {
            var pos = transform.localPosition;
            // Keeps X and Y and moves the pivot to local Z 4.
            transform.localPosition = new Vector3(pos.x, pos.y, 4f);
            
            targetAimLine.SetActive(true);   
        }

    /// <summary>
    /// Outside par-3 mode the Z scale becomes the club distance; for example, a 200 m club gives Z
    /// scale 200. In par-3 mode the call is ignored, so the hole length from SetPar3AimLine is
    /// kept.
    /// </summary>
    public void SetLength(float length)
        {
            if (!ModeSelector.IsArcadePar3Mode())
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, length);
            else
                return;
        }

    public void SetPar3AimLine()
        {
            // GetInt returns 0 when the key was never saved, which selects the first hole.
            par3HoleSelected = PlayerPrefs.GetInt("Par3HoleSelected");
            var scene = SceneManager.GetActiveScene().name;
            // Scene names must match exactly. In any other scene, or with an index outside 0–2,
            // the fields keep their earlier values (zero on the first call), and the lines below
            // still apply them.
            if (scene == "High Hill Forest")
            {
                if (par3HoleSelected == 0)
                {
                    pivotScaleZ = 4f;
                    // Only hole 0 on this course also shows the third-hole line.
                    thirdHoleAimLine.SetActive(true);
                    aimArrowPosition = new Vector3(0.1f, -21.5f, 112f);
                }
                else if (par3HoleSelected == 1)
                {
                    pivotScaleZ = 63f;
                    aimArrowPosition = new Vector3(0.1f, 0.2f, 63f);
                }
                
                else if (par3HoleSelected == 2)
                {
                    pivotScaleZ = 67f;
                    aimArrowPosition = new Vector3(0.1f, 14f, 79f);
                }

                pivotPositionX = 0.1f;
                aimArrowScale = new Vector3(1f, 1.5f, 1f);

            }
            else if (scene == "Heretic Course")
            {
                if (par3HoleSelected == 0)
                {
                    pivotScaleZ = 155f;
                    aimArrowPosition = new Vector3(0.1f, 14f, 155f);
                }
                else if (par3HoleSelected == 1)
                {
                    pivotScaleZ = 123f;
                    aimArrowPosition = new Vector3(0.1f, 5f, 123f);
                }
                else if (par3HoleSelected == 2)
                {
                    pivotScaleZ = 140f;
                    aimArrowPosition = new Vector3(0.1f, 14f, 140f);
                }

                pivotPositionX = 0f;
                aimArrowScale = new Vector3(2.5f, 3.5f, 1f);

            }

            
            // The local Z of 0.5 is the same on both courses; only X differs (0.1 or 0).
            transform.localPosition = new Vector3(pivotPositionX, transform.localPosition.y, 0.5f);
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, pivotScaleZ);

            aimArrow.transform.localPosition = aimArrowPosition;
            aimArrow.transform.localScale = aimArrowScale;

            par3AimLine.SetActive(true);
        }

    /// <summary>
    /// True shows the line and hides the arrow, and false does the reverse; a reset follows only
    /// when the line is shown.
    /// </summary>
    public void ToggleBetweenAimLineAndArrow(bool active)
        {
            if(ModeSelector.IsArcadePar3Mode())
            {
                par3AimLine.SetActive(active);
                aimArrow.SetActive(!active);
                
                if(active) { ResetAimLine(); }
                else { return; }
            }
            else
            {
                return;
            }
        }

    public void ResetAimLine()
        {
        }
}
