/*
 * Runs a three-click swing meter from Update. The first press charges a power ring, and releasing
 * it, or overcharging past maxPowerValue, starts the first aim line spinning. The second click
 * freezes and grades that line and starts the second, and the third freezes and grades the second
 * line and triggers the swing animation. Clicks are ignored while canClick is false, after the
 * ball is hit, or while UIManager reports the pointer hovering over or clicking UI. Both lines
 * follow one shared rotator, so the second starts where the first stopped. The stopped endpoints
 * become topAccuracy and downAccuracy, and ResetThreeClick returns the meter to its first stage.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class ThreeClickManager : MonoBehaviour
{
   GameController gameController;

   public GameObject uiHolder;
   [SerializeField] UILineRenderer aimLine1;
   [SerializeField] UILineRenderer aimLine2;
   [SerializeField] Transform guideLine1;
   [SerializeField] Transform guideLine2;
   [SerializeField] Transform powerCircle;
   [SerializeField] Transform rotatorObject;
   [SerializeField] Transform centerObject;

   public TextMeshProUGUI shotPowerText;
   
   [Header("Balance:")] 
   [SerializeField] private float spinSpeed;
   [HideInInspector] public float powerChargeSpeed;

   /// <summary>
   /// Current stage: 0 is charging power, 1 is the first aim line spinning, and 2 is the second aim
   /// line spinning or the shot taken.
   /// </summary>
   public int clickNumber { get; private set; }

   public float powerValue { get; set;}
   public float maxPowerValue { get; set; }
   [HideInInspector] public bool canClick;
   /// <summary>
   /// Written by other code but read only through GetTopAccuracy. The same applies to downAccuracy
   /// and GetDownAccuracy.
   /// </summary>
   public float topAccuracy { private get; set; }
   public float downAccuracy { private get; set; }

   public bool isRunning { get; private set; }

   private Coroutine powerRoutine;
   private Coroutine aimLine1Routine;
   private Coroutine aimLine2Routine;

   private bool topAccuracySet;
   private bool downAccuracySet;
   
   /// <summary>
   /// Set once the power ring passes full scale. It makes both aim lines spin 1.5 times faster
   /// until the next reset.
   /// </summary>
   private bool powerOverloaded = false;

   private bool isCharging;
   private void Awake()
   {
      canClick = true;
   }

   void Start()
   {
      gameController = transform.parent.parent.GetComponent<GameController>();
      // This overrides any inspector value for spinSpeed.
      spinSpeed = 0.75f;
      clickNumber = 0;
   }
   
   void Update()
   {
      if (canClick)
      {
         ThreeClickFunctionality();
      }
      
      if (isCharging)
      {
         // Charging runs after the click handling in the same frame, so power added here is first
         // seen by the click logic on the next frame.
         powerValue += Time.deltaTime * powerChargeSpeed * 25;
         // The ring scale is the power fraction plus 0.1, capped at 1.1. For example, with
         // maxPowerValue 100 and power 50, the scale is 0.6 and the text reads 60%.
         float powerScale = (powerValue/maxPowerValue) + 0.1f;

         if (powerScale > 1.1f)
         {
            powerScale = 1.1f;
         }
         
         powerCircle.localScale = new Vector3(powerScale, powerScale, powerScale);
         shotPowerText.text = (powerScale * 100).ToString("F0") + "%";
         // Power above 90% of the maximum turns the ring red at 0.7 alpha and marks the meter
         // overloaded.
         if (powerScale > 1)
         {
            powerCircle.GetComponent<UnityEngine.UI.Image>().color = Color.red;
            Color color = new Color(powerCircle.GetComponent<UnityEngine.UI.Image>().color.r,
               powerCircle.GetComponent<UnityEngine.UI.Image>().color.g, 
               powerCircle.GetComponent<UnityEngine.UI.Image>().color.b, 0.7f);
            powerCircle.GetComponent<UnityEngine.UI.Image>().color = color;

            powerOverloaded = true;
         }
         
         // Overcharging advances to the first aim line by itself, just as a release in stage 0
         // would.
         if (powerValue > maxPowerValue)
         {
            if (aimLine1Routine == null)
            {
               aimLine1.gameObject.SetActive(true);
               aimLine1Routine = StartCoroutine(SpinAimLine1());
            }

            clickNumber = 1;
            isCharging = false;
         }
      }
   }

   void ThreeClickFunctionality()
   {
      Vector3 mousePosition = Input.mousePosition;

      if (gameController.GetShotManager().ballHit)
      {
         return;
      }
      
      if (gameController.GetUIManager().IsHoveringUI)
      {
         return;
      }
      
      if (gameController.GetUIManager().IsClickingUI)
      {
         return;
      }
      Debug.LogError("Can Click: " + canClick);
      Debug.LogError("isCharging: " + isCharging);
      
      switch (clickNumber)
      {
         // first click 
         case 0:
            {
               if (Input.GetMouseButtonDown(0))
               {
                  isCharging = true;
                  isRunning = true;
               }
               // While no power has built up, a release does not advance the stage.
               if (powerValue == 0)
               {
                  return;
               }

               if (Input.GetMouseButtonUp(0))
               {
                  isCharging = false;
                  if (aimLine1Routine == null)
                  {
                     aimLine1.gameObject.SetActive(true);
                     aimLine1Routine = StartCoroutine(SpinAimLine1());
                  }

                  clickNumber = 1;
                  break;
               }
            
               break;
            }
         // second click
         case 1:
         {
            if (Input.GetMouseButtonDown(0))
            {
               if (aimLine1Routine != null)
               {
                  StopCoroutine(aimLine1Routine);
                  aimLine1Routine = null;
               }
               // Stopping the coroutine freezes the line where it is, so colour and grading use
               // its final endpoint.
               UpdateLineColours(aimLine1);
               GetAimLineAccuracy(aimLine1);
               if (aimLine2Routine == null)
               {
                  aimLine2.gameObject.SetActive(true);
                  aimLine2Routine = StartCoroutine(SpinAimLine2());
               }
               
               clickNumber = 2;
            }
            break;
         }
         // last click
         case 2:
         {
            if (Input.GetMouseButtonDown(0))
            {
               if (aimLine2Routine != null)
               {
                  StopCoroutine(aimLine2Routine);
                  aimLine2Routine = null;
               }
               
               GetAimLineAccuracy(aimLine2);
               UpdateLineColours(aimLine2);
               HitShot();
               // The stage stays at 2 until ResetThreeClick sets it back to 0.
               clickNumber = 2;
            }
            break;
         }
      }
   }

   /// <summary>
   /// Rotates the shared rotator about centerObject by spinSpeed degrees per physics step, or 1.5
   /// times that when overloaded, and copies its local position into the line's end point.
   /// SetAllDirty makes the line redraw.
   /// </summary>
   private IEnumerator SpinAimLine1()
   {
      while (true)
      {
         // spin aim line 1
         
         if (!powerOverloaded) {
         rotatorObject.RotateAround(centerObject.position, Vector3.forward, spinSpeed); }
            else
                {
                    rotatorObject.RotateAround(centerObject.position, Vector3.forward, spinSpeed * 1.5f);
                }
         
         aimLine1.Points[1] = new Vector2(rotatorObject.localPosition.x,rotatorObject.localPosition.y);
         aimLine1.SetAllDirty();
         yield return new WaitForFixedUpdate();
      }
   }
   private IEnumerator SpinAimLine2()
   {
      while (true)
      {
         if (!powerOverloaded) {
            // spin aim line 2
            rotatorObject.RotateAround(centerObject.position, Vector3.forward, spinSpeed); }
            else
                {
                    rotatorObject.RotateAround(centerObject.position, Vector3.forward, spinSpeed * 1.5f);
                }

         aimLine2.Points[1] = new Vector2(rotatorObject.localPosition.x,rotatorObject.localPosition.y);
         aimLine2.SetAllDirty();
         yield return new WaitForFixedUpdate();
      }
   }

   void UpdateLineColours(UILineRenderer line)
   {
      // Endpoints more than 13.6 units to either side show red, and all others show green.
      if (line.Points[1].x < -13.6f || line.Points[1].x > 13.6f)
      {
         line.color = Color.red;
      }
      else if (line.Points[1].x < 13.6f || line.Points[1].x > -13.6f)
      {
         line.color = Color.green;
      }
   }
   
   /// <summary>
   /// An endpoint at or above the centre grades the top slot, and one below grades the down slot.
   /// If the matching slot is already set, the still-empty other slot gets a fixed ±125 x, on the
   /// side the line points to. For example, a second line stopping above the centre after the top
   /// is set, with x of -40, gives a down value of -125, which becomes -0.625 after
   /// SetDownAccuracy.
   /// </summary>
   void GetAimLineAccuracy (UILineRenderer aimLine)
   {
      // if top
      if (aimLine.Points[1].y >= 0)
      {
         if (!topAccuracySet)
         {
            SetTopAccuracy(aimLine.Points[1]);
            CheckDeviationAgainstGuideLine(aimLine, true);
         }
         else if (downAccuracySet == false)
         {
            if (aimLine.Points[1].x < 0)
            {
               SetDownAccuracy(new Vector2(-125, 0));
            }
            else
            {
               SetDownAccuracy(new Vector2(125, 0));
            }
         }
      }
      // if bottom
      else if (aimLine.Points[1].y < 0)
      {
         if (!downAccuracySet)
         {
            SetDownAccuracy(aimLine.Points[1]);
            CheckDeviationAgainstGuideLine(aimLine, false);
         }
         else if (topAccuracySet == false)
         {
            if (aimLine.Points[1].x < 0)
            {
               SetTopAccuracy(new Vector2(-125, 0));
            }
            else
            {
               SetTopAccuracy(new Vector2(125, 0));
            }
         }
      }
   }

   /// <summary>
   /// For the top slot, an endpoint outside ±10 in x adds x/200 on top of the x/100 already stored,
   /// and the result is clamped to ±1.25. For example, x = 30 gives 0.3 + 0.15 = 0.45, and x = 100
   /// gives 1.5, clamped to 1.25.
   /// </summary>
   void CheckDeviationAgainstGuideLine(UILineRenderer aimLine, bool isTop)
   {
      if (isTop)
      {
         float currentLineDeviation = 0;
         
         if (!(aimLine.Points[1].x > -10 && aimLine.Points[1].x < 10))
         {
            currentLineDeviation = aimLine.Points[1].x / 200;
         }
         

         if (topAccuracy < 0)
         {
            topAccuracy -= Mathf.Abs(currentLineDeviation);
         }
         else if (topAccuracy >= 0)
         {
            topAccuracy += currentLineDeviation;
         }
         
        

         if (topAccuracy < -1.25f)
         {
            topAccuracy = -1.25f;
         } else if (topAccuracy > 1.25f)
         {
            topAccuracy = 1.25f;
         }
      }
      else
      {
         
         if ((aimLine.Points[1].x > -10 && aimLine.Points[1].x < 10))
         {
            downAccuracy = 0;
         }
      }
   }

   public float GetTopAccuracy()
   {
      return topAccuracy;
   }
   
   void SetTopAccuracy(Vector2 value)
   {
      topAccuracy = value.x;
      // The arithmetic reduces to x/100, so x = 30 gives 0.3.
      topAccuracy = topAccuracy * 100 / 100 / 100;
      topAccuracySet = true;
   }

   public float GetDownAccuracy()
   {
      return downAccuracy;
   }
   
   void SetDownAccuracy(Vector2 value)
   {
      downAccuracy = value.x;
      // This gives x/100, which is zeroed inside ±0.1 and then halved. For example, x = -60 gives
      // -0.6 and then -0.3, while x = 8 gives 0.
      downAccuracy = downAccuracy * 100 / 100 / 100;
      if (downAccuracy > -0.1 && downAccuracy < 0.1)
      {
         downAccuracy = 0;
      }

      downAccuracy /= 2;

      downAccuracySet = true;
   }
   
   private void HitShot()
   {
      // Hides the result canvas and sets the animation trigger that starts the shot. The ball is
      // not moved here.
      gameController.GetSwingManager().ResultCanvas.SetActive(false);
      gameController.GetShotManager().AnimationHolderEventListener.gameObject.GetComponent<AvatarPlayerSelector>()
         .UpdateAnimTrigger("StartDriverShotAnim", true);
   }

   /// <summary>
   /// Returns the meter to stage 0. It zeroes both accuracies and the power, and clears both set
   /// flags so the next pair of lines grades fresh. It also shrinks the ring to zero at cyan with
   /// 0.7 alpha, hides both lines, and stops any running spin coroutines.
   /// </summary>
   public void ResetThreeClick()
   {
      clickNumber = 0;
      downAccuracy = 0;
      topAccuracy = 0;
      powerValue = 0;
      
      // Reset rings
      powerCircle.localScale = Vector3.zero;
      powerCircle.GetComponent<UnityEngine.UI.Image>().color = Color.cyan;
      Color color = new Color(powerCircle.GetComponent<UnityEngine.UI.Image>().color.r,
         powerCircle.GetComponent<UnityEngine.UI.Image>().color.g, 
         powerCircle.GetComponent<UnityEngine.UI.Image>().color.b, 0.7f);
      powerCircle.GetComponent<UnityEngine.UI.Image>().color = color;
      powerValue = 0;
      
      // disable and reset lines
      aimLine1.gameObject.SetActive(false);
      aimLine2.gameObject.SetActive(false);

      downAccuracySet = false;
      topAccuracySet = false;
      
      powerOverloaded = false;

      isCharging = false;
      isRunning = false;
      
      if (powerRoutine != null)
      {
         StopCoroutine(powerRoutine);
         powerRoutine = null;
      }
      if (aimLine1Routine != null)
      {
         StopCoroutine(aimLine1Routine);
         aimLine1Routine = null;
      }
      if (aimLine2Routine != null)
      {
         StopCoroutine(aimLine2Routine);
         aimLine2Routine = null;
      }
      
      shotPowerText.text = "0%";
   }
}
