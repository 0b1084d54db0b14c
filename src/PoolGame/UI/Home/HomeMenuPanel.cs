/*
 * Base class for home-menu panels. Unity's Start calls the overridable Init once, UIController
 * injects the HomeMenuController, and opening or closing simply toggles the GameObject.
 */
using UnityEngine;

namespace PoolGame.UI.Home
{
    public abstract class HomeMenuPanel : MonoBehaviour
    {
        protected HomeMenuController homeMenuController;

        /// <summary>
        /// Start runs only once the object is active, so a panel that starts hidden runs Init on
        /// its first OpenPanel.
        /// </summary>
        protected virtual void Start()
        {
            Init();
        }

        protected virtual void Init() { }

        public void SetHomeMenuController(HomeMenuController homeMenuController)
        {
            this.homeMenuController = homeMenuController;
        }

        public virtual void OpenPanel()
        {
            gameObject.SetActive(true);
        }

        public virtual void ClosePanel()
        {
            gameObject.SetActive(false);
        }
    }
}
