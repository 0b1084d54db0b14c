/*
 * Offers two public hooks: one activates a configured object if it is set, the other plays a named
 * sound through AudioManager.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    [SerializeField] private GameObject ObjectToReveal;
    [SerializeField]
    private string SoundToPlay;

    public void RevealObject()
    {
        if (ObjectToReveal != null)
        {
            ObjectToReveal.SetActive(true);
        }
    }

    public void PlaySound()
    {
        AudioManager.instance.Play(SoundToPlay);
    }
}
