/*
 * Polls the CharacterCustomization component every quarter second and mirrors its four equipped
 * apparel names into labels. Alongside each name it shows whether that item has a profile picture
 * and displays the picture itself. Positions 0 to 3 of ApparelNames map to upper, lower, footwear
 * and accessory. The same position also selects which apparel table is searched.
 */
using System.Collections;
using System.Collections.Generic;
using CC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QCApparelTitlePanel : MonoBehaviour
{
    [SerializeField] CharacterCustomization cc;
    [SerializeField] TextMeshProUGUI upperNameText;
    [SerializeField] TextMeshProUGUI lowerNameText;
    [SerializeField] TextMeshProUGUI footwearNameText;
    [SerializeField] TextMeshProUGUI accessoryNameText;

    [SerializeField] TextMeshProUGUI upperPFPText;
    [SerializeField] TextMeshProUGUI lowerPFPText;
    [SerializeField] TextMeshProUGUI footwearPFPText;
    [SerializeField] TextMeshProUGUI accessoryPFPText;
    [SerializeField] RawImage upperPFPImage;
    [SerializeField] RawImage lowerPFPImage;
    [SerializeField] RawImage footwearPFPImage;
    [SerializeField] RawImage accessoryPFPImage;

    void Start()
    {
        StartCoroutine(UpdateApparelTexts());
    }

    /// <summary>
    /// Loops for as long as the coroutine runs. It waits only until at least one name exists, yet
    /// reads positions 0 to 3, so fewer than four names makes the indexing throw.
    /// </summary>
    public IEnumerator UpdateApparelTexts()
    {
        while (true)
        {
            yield return new WaitUntil(()=> cc.StoredCharacterData.ApparelNames.Count > 0);
            upperNameText.text = cc.StoredCharacterData.ApparelNames[0];
            lowerNameText.text = cc.StoredCharacterData.ApparelNames[1];
            footwearNameText.text = cc.StoredCharacterData.ApparelNames[2];
            accessoryNameText.text = cc.StoredCharacterData.ApparelNames[3];
            
            upperPFPText.text = ApparelHasPFP(cc.StoredCharacterData.ApparelNames[0], 0);
            lowerPFPText.text = ApparelHasPFP(cc.StoredCharacterData.ApparelNames[1], 1);
            footwearPFPText.text = ApparelHasPFP(cc.StoredCharacterData.ApparelNames[2], 2);
            accessoryPFPText.text = ApparelHasPFP(cc.StoredCharacterData.ApparelNames[3], 3);
            
            upperPFPImage.texture = ApplyPFP(cc.StoredCharacterData.ApparelNames[0], 0);
            lowerPFPImage.texture = ApplyPFP(cc.StoredCharacterData.ApparelNames[1], 1);
            footwearPFPImage.texture = ApplyPFP(cc.StoredCharacterData.ApparelNames[2], 2);
            accessoryPFPImage.texture = ApplyPFP(cc.StoredCharacterData.ApparelNames[3], 3);
            
            yield return new WaitForSeconds(.25f);
        }
    }

    /// <summary>
    /// Returns the PFP of the first item in the table whose name matches and whose PFP is set. With
    /// no such item it returns null, which leaves the RawImage without a texture.
    /// </summary>
    private Texture2D ApplyPFP(string apparelName, int apparelTable)
    {
        Texture2D pfp = null;
        foreach (scrObj_Apparel.Apparel apparel in cc.ApparelTables[apparelTable].Items)
        {
            if (apparel.Name == apparelName)
            {
                if(apparel.PFP != null) 
                {
                    pfp = apparel.PFP;
                    return pfp;
                }
            }
        }
        return pfp;
    }
    
    /// <summary>
    /// Uses the same search as ApplyPFP but reports "Yes" or "No", so the label and the image
    /// always agree.
    /// </summary>
    private string ApparelHasPFP(string apparelName, int apparelTable)
    {
        string pfp = "No";
        foreach (scrObj_Apparel.Apparel apparel in cc.ApparelTables[apparelTable].Items)
        {
            if (apparel.Name == apparelName)
            {
                if(apparel.PFP != null) 
                {
                    pfp = "Yes";
                    return pfp;
                }
            }
        }
        return pfp;
    }
}
