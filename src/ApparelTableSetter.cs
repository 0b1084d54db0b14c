/*
 * In Awake, gives the CharacterCustomization on this GameObject the avatar manager's hair and
 * apparel tables.
 */
using CC;
using UnityEngine;

public class ApparelTableSetter : MonoBehaviour
{

    CharacterCustomization cc;
    AvatarManager avatarManager;

    private void Awake()
    {
        avatarManager = GameObject.Find("Avatar Manager").GetComponent<AvatarManager>();
        cc = GetComponent<CharacterCustomization>();
        SetTables();
    }

    void SetTables()
    {
        // The _M tables are assigned whatever the avatar's gender is.
        cc.HairTables = avatarManager.hairTables_M;
        cc.ApparelTables = avatarManager.apparelTables_M;
    }
}
