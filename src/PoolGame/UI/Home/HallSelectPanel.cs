/*
 * A home-menu panel for choosing a hall and a table cloth colour. Init, run from the base Start,
 * builds a UiPageSelector over the pages and wires the buttons. Two tab buttons switch pages, each
 * hall button passes its index to HallSelectManager, and each colour button passes its index to
 * TableSettings. Opening the panel shows the hall page and loads the hall. Closing it resets the
 * pages, closes the manager and hides the fade.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI.Home
{
    public class HallSelectPanel : HomeMenuPanel
    {
        [SerializeField]
        SCENEfade hallPage;
        [SerializeField]
        SCENEfade hallFade;

        [Header("Main Buttons")]
        [SerializeField]
        Button tableButton;
        [SerializeField]
        Button hallButton;
        [SerializeField]
        Button backButton;

        [Header("Inner Buttons")]
        [SerializeField]
        Button nextButton;
        [SerializeField]
        Button previousButton;
        [SerializeField]
        Button[] hallButtons;
        [SerializeField]
        HallSelectManager hallSelectManager;

        [Header("Color Buttons")]
        [SerializeField]
        Button[] colorButtons;

        [Header("Pages")]
        [SerializeField]
        GameObject[] pages;

        [Space(1)]
        [SerializeField]
        TableSettings tableSettings;







        UiPageSelector pageSelector;

        

        protected override void Init()
        {
            base.Init();
            // The page selector must exist before any tab listener or ClosePanel uses it.
            pageSelector = new UiPageSelector(pages);
            SetButtons();
        }

        public void SetDefault(){
            hallSelectManager.LoadHallInitialViewEntry();
        }

        public override void OpenPanel()
        {
            base.OpenPanel();
            hallPage.gameObject.SetActive(true);
            hallSelectManager.LoadHall();
        }

        public override void ClosePanel()
        {
            base.ClosePanel();
            pageSelector.ResetPages();
            hallSelectManager.CloseHallSelectPanel();
            hallFade.Hide();
        }

        void SetButtons()
        {
            SetTableButton();
            SetHallButton();
            SetBackButton();
            SetHallButtons();
            SetColorButtons();
        }

        private void SetTableButton()
        {
            tableButton.onClick.AddListener(() =>
            {
                // Page indexes follow the order of the pages array: 1 is the table page here and 0
                // is the hall page.
                pageSelector.Selectpage(1);
            });
        }

        private void SetHallButton()
        {
            hallButton.onClick.AddListener(() =>
            {
                pageSelector.Selectpage(0);
            });
        }

        private void SetBackButton()
        {
            //back button
            backButton.onClick.AddListener(ClosePanel);
            // Listeners run in the order they were added, so the panel closes before hallPage.Hide
            // is called.
            backButton.onClick.AddListener(hallPage.Hide);
        }

        private void SetHallButtons()
        {
            for (int i = 0; i < hallButtons.Length; i++)
            {
                // The loop variable is copied because lambdas capture variables, not values. With
                // i itself, every button would pass hallButtons.Length.
                int index = i;
                hallButtons[i].onClick.AddListener(() => hallSelectManager.SetHall(index));
                // Each hall button runs three listeners in order: set the hall, activate the fade
                // object, then call its Hide.
                hallButtons[i].onClick.AddListener(() => hallFade.gameObject.SetActive(true));
                hallButtons[i].onClick.AddListener(hallFade.Hide);
            }
        }

        private void SetColorButtons()
        {
            for (int i = 0; i < colorButtons.Length; i++)
            {
                int index = i;
                // Button i sets cloth colour i, so colorButtons must be ordered to match the
                // indexes SetClothColour expects.
                colorButtons[i].onClick.AddListener(() => tableSettings.SetClothColour(index));
            }
        }
    }
}
