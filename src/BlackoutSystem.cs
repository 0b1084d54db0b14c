using UnityEngine;

public class BlackoutSystem : OutOfBoundsSystem
{
    public void StartReset()
    {
        Debug.Log("BlackoutSystem:: Reset started");
        // The scene is reset before the out of bounds popup is shown. That popup must exist at
        // this exact path under the controller.
        gameController.ResetScene(false);
        gameController.transform.Find("Canvas/Pop up Messages/Out of Bounds Message").GetComponent<PopupFailShotMessage>().DisplayPopupFailShot();
    }

    // NOTE: We need to call this when we have just seen the club while fadeout
    // was applied to the screen.
    public void ResetFadeoutScreen()
    {
        // Deactivating this object removes the fadeout overlay.
        this.gameObject.SetActive(false);
    }
}
