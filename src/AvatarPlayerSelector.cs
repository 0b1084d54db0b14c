/*
 * Chooses which avatar model is shown. Start collects each character's ClubHandHolder transform
 * and picks index 0 for a male or 1 for a female avatar. It then calls SetCurrentCharacter, which
 * shows only that character, moves the active club to its hand through AvatarClubSelector and
 * points AnimationEventMarshaller at its AnimationControlBallHit. CycleThroughCharacters steps to
 * the next character, wrapping round at the end of the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarPlayerSelector : MonoBehaviour
{
    public List<GameObject> Characters = new List<GameObject>();    
    private List<Transform> ClubHandHolders = new List<Transform>();
    private AvatarClubSelector acs;
    private AnimationEventMarshaller aem;
    private int currentCharacter;

    private AvatarManager avatarManager;

    // Start is called before the first frame update
    void Start()
    {
        acs = GetComponent<AvatarClubSelector>();
        aem = GetComponent<AnimationEventMarshaller>();

        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();

        foreach (GameObject obj in Characters)
        {            
            // Throws if a character has no ClubHandHolder among its children.
            ClubHandHolders.Add(obj.GetComponentInChildren<ClubHandHolder>().transform);
        }

        // Any other gender value leaves currentCharacter at its default of 0.
        if (avatarManager.CurrentAvatarData["gender"].ToString() == "Male")
        {
            currentCharacter = 0;
        }
        else if (avatarManager.CurrentAvatarData["gender"].ToString() == "Female")
        {
            currentCharacter = 1;
        }

        SetCurrentCharacter(currentCharacter);
    }

    

    public void SetCurrentCharacter(int charNo)
    {
        foreach (GameObject obj in Characters)
        {
            obj.SetActive(false);
        }
        currentCharacter = charNo;
        Characters[charNo].SetActive(true);
        acs.SetupCharacter(charNo);
        aem.SetAnimationEventListener(Characters[charNo].GetComponent<AnimationControlBallHit>());
    }

    public void CycleThroughCharacters()
    {
        int nextCharNo = currentCharacter;

        // With two characters, index 0 goes to 1 and index 1 wraps back to 0.
        if (nextCharNo == Characters.Count - 1)
        {
            nextCharNo = 0;
        }
        else
        {
            nextCharNo += 1;
        }

        SetCurrentCharacter(nextCharNo);
    }

    public void UpdateAnimTrigger(string trigger, bool value)
    {
        // Uses the Animator on the character's root object, which must exist there.
        Characters[currentCharacter].GetComponent<Animator>().SetBool(trigger, value);
    }
}
