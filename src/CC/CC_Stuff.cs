using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;

namespace CC
{
    // Script enables settin the cursor on UI objects *sigh*
    public class SetCursor: MonoBehaviour, IPointerEnterHandler,IPointerExitHandler
    {
        public Texture2D cursorTexture;
        /// <summary>
        /// Entering swaps to this object's texture; leaving always restores the default cursor, not
        /// whatever cursor was showing before.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {   
            CameraController.instance.setCursor(cursorTexture);
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            CameraController.instance.setDefaultCursor();
        }

    }
    
    // Script enables UI sounds via Unity UI events
    public class UISound : MonoBehaviour
    {
        /// <summary>
        /// Meant to be wired to a UI event in the Inspector; the index is passed straight through
        /// to the UI manager.
        /// </summary>
        public void playUISound(int index)
        {
            CC_UI_Manager.instance.playUIAudio(index);
        }
    }
}
