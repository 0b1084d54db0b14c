/*
 * Shows a turn countdown on two radial images, one per side. Awake gives both their base colours
 * and Start shows them only when the timer is in use. OnUpdateTime drains the active side's image
 * and shifts it toward red, while resetting the other to full and its base colour.
 */
using UnityEngine.UI;
using BallPool;

public class CircularTimeController : TimeController
{
	[UnityEngine.SerializeField] private Image slider1;
	[UnityEngine.SerializeField] private Image slider2;
	[UnityEngine.SerializeField] private UnityEngine.Color c;
	[UnityEngine.SerializeField] private UnityEngine.Color c2;

	private void Awake()
	{
		slider1.color = c;
		slider2.color = c2;
	}

	private void Start()
	{
		if(GameModeSettings.instance.IsUsingTimer)
        {
			slider1.gameObject.SetActive(true);
			slider2.gameObject.SetActive(true);
		}
        else
        {
			slider1.gameObject.SetActive(false);
			slider2.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing in practice and arcade matches, and needs the timer or spectating. Example:
	/// time01 0.5 gives fill 0.5 and a blend of 0.6 toward red; from 0.9 up the blend is clamped to
	/// 1, fully red.
	/// </summary>
	protected override void OnUpdateTime(float time01)
	{
        if (ModeSelector.MatchType!= MatchTypeSelected.Practice && ModeSelector.MatchType != MatchTypeSelected.Arcade)
        {
			if (GameModeSettings.instance.IsUsingTimer || ModeSelector.IsSpectating)
			{
				// A turnId of 0 also drives slider1.
				if (BallPoolPlayer.mainPlayer.myTurn || BallPoolPlayer.turnId == 0)//if local player is active player
				{
					slider1.color = UnityEngine.Color.Lerp(c, UnityEngine.Color.red, UnityEngine.Mathf.Clamp01(time01 + 0.1f));
					slider1.color = new UnityEngine.Color(slider1.color.r, slider1.color.g, slider1.color.b, slider1.color.a);
					if (slider2.color != c2)
					{
						slider2.color = c2;
					}

					slider1.fillAmount = (1f - time01);
					if (slider2.fillAmount != 1)
					{
						slider2.fillAmount = 1f;
					}
				}
				else
				{
					slider2.color = UnityEngine.Color.Lerp(c2, UnityEngine.Color.red, UnityEngine.Mathf.Clamp01(time01 + 0.1f));
					slider2.color = new UnityEngine.Color(slider2.color.r, slider2.color.g, slider2.color.b, slider2.color.a);
					slider2.fillAmount = (1f - time01);
					if (slider1.color != c)
					{
						slider1.color = c;
					}

					if (slider1.fillAmount != 1)
					{
						slider1.fillAmount = 1f;
					}
				}
			}
		}
	}
}
