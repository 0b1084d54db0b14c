/*
 * A scene singleton that gives its HomeMenuController to every home-menu panel. In the editor,
 * OnValidate refills the panel list with each HomeMenuPanel in the loaded scenes, inactive ones
 * included. At Awake each panel receives the controller, before any panel's Start runs Init.
 */
using PoolGame.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace PoolGame.UI
{
    public class UIController : MonoBehaviour
    {
        private static UIController instance;

        public static UIController Instance => instance;

        [field: SerializeField]
        public HomeMenuController HomeMenuController { get; private set; }

        [Header("Home Menu Panels")]
        [SerializeField]
        HomeMenuPanel[] homeMenuPanels;

        private void Awake()
        {
            // Each Awake overwrites instance, so if two UIControllers exist, the last one to wake
            // wins.
            instance = this;
            InitHomeMenuPanels();
        }

        private void OnValidate()
        {
            homeMenuPanels = FindObjectsOfType<HomeMenuPanel>(true);
        }

        void InitHomeMenuPanels()
        {
            for(int i = 0; i < homeMenuPanels.Length; i++)
            {
                homeMenuPanels[i].SetHomeMenuController(HomeMenuController);
            }
        }
    }
}
