/*
 * Copies the attribute values stored in the AvatarCustomiser's avatarData into the customiser's UI
 * controls, so the panels show the loaded avatar. UpdateUI is the entry point and calls one setter
 * per attribute in a fixed order. Each setter reads one key, casts it, and pushes it into an
 * Option_Slider, Option_Picker or Option_Color_Picker held on a GameObject that the customiser
 * exposes. Colours arrive as hex strings without a leading '#' and are split into hue, saturation
 * and value. The hair colour and background setters also write an index back into the customiser
 * and update a text label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CC;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AvatarUIUpdater : MonoBehaviour
{
    /// <summary>
    /// Cached from the same GameObject in Awake and shared by every setter, so no setter can run
    /// before Awake has assigned it.
    /// </summary>
    private AvatarCustomiser avatarCustomiser;
    private void Awake()
    {
        avatarCustomiser = GetComponent<AvatarCustomiser>();
    }
    /// <summary>
    /// Each setter only reads avatarData and writes UI state, so the call order does not feed
    /// values from one setter into the next.
    /// </summary>
    public void UpdateUI()
    {
        //new method to set ui values based on nft data

        SetEthnicityUI();
        SetWrinkles();
        SetMuscle();

        // JAW
        SetJawHeight();
        SetJawWidth();
        SetUnderbite();
        SetChinSize();
        SetChinHeight();
        SetChinWidth();

        //EYES
        SetEyeColour();
        SetEyeSize();
        SetEyeHeight();
        SetEyeDepth();
        SetEyeNarrow();

        //Mouth
        SetMouthSize();
        SetMouthHeight();

        //Nose
        SetNoseSize();
        SetNoseCurve();
        SetNoseDepth();
        SetNoseTip();

        //Eyebrows
        SetEyebrowStyle();
        SetEyebrowHeight();

        //Hair
        SetHairStyle();
        SetFacialHair();
        SetHairColour();
        SetBackground();
    }
    private void SetGender()
    {
    }

    public void SetEthnicityUI()
    {
        // Linear search for skin_type in the ethnicities list. For example, with ethnicities
        // ["a","b","c"] and skin_type "b" the loop breaks at index 1. With no match, index ends
        // equal to the list's length.
        int index = 0;
        foreach (string ethnicity in avatarCustomiser.ethnicities)
        {
            if (avatarCustomiser.avatarData["skin_type"].ToString() == avatarCustomiser.ethnicities[index])
                break;
            index += 1;
        }
        // The same index goes to every Option_Picker on the skin texture object, not only the
        // first one.
        foreach (Option_Picker picker in avatarCustomiser.skinTextureOptions.GetComponents<Option_Picker>())
        {
            picker.setOption(index);
        }
    }

    public void SetWrinkles()
    {
        // for some reason, both must be set for wrinkles otherwise it will be forced to 1
        avatarCustomiser.wrinkleOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["wrinkles"]);
        avatarCustomiser.wrinkleOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["wrinkles"];
    }

    public void SetMuscle()
    {
        // setProperty is applied to every Option_Slider on the muscle object, but the slider
        // position below is set only on the first one returned by GetComponent.
        foreach (Option_Slider muscleSlider in avatarCustomiser.muscleOptions.GetComponents<Option_Slider>())
        {
            muscleSlider.setProperty((float)avatarCustomiser.avatarData["muscle"]);
        }
        // for some reason, both must be set for muscle otherwise it will be forced to 0.5
        avatarCustomiser.muscleOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["muscle"];
    }

    /// <summary>
    /// Uses the same two-step write as the wrinkle setter: setProperty with the data value, then
    /// the slider's own value set to the same number. Every jaw, chin, eye, mouth, nose and eyebrow
    /// slider setter below follows this pattern.
    /// </summary>
    public void SetJawHeight()
    {
        avatarCustomiser.jawHeightOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["jaw_height"]);
        avatarCustomiser.jawHeightOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["jaw_height"];
    }

    public void SetJawWidth()
    {
        avatarCustomiser.jawWidthOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["jaw_width"]);
        avatarCustomiser.jawWidthOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["jaw_width"];
    }

    public void SetUnderbite()
    {
        avatarCustomiser.underbiteOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["underbite"]);
        avatarCustomiser.underbiteOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["underbite"];
    }

    public void SetChinSize()
    {
        avatarCustomiser.chinSizeOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["chin_size"]);
        avatarCustomiser.chinSizeOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["chin_size"];
    }

    public void SetChinHeight()
    {
        avatarCustomiser.chinHeightOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["chin_height"]);
        avatarCustomiser.chinHeightOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["chin_height"];
    }

    public void SetChinWidth()
    {
        avatarCustomiser.chinWidthOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["chin_width"]);
        avatarCustomiser.chinWidthOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["chin_width"];
    }

    public void SetEyeColour()
    {
        Color convertedColour; // convert html String to Color object
        // Data stores the colour without '#', so one is prepended for the HTML parser. For
        // example, "ff0000" becomes "#ff0000", which parses to red.
        ColorUtility.TryParseHtmlString("#" + avatarCustomiser.avatarData["eye_colour"].ToString(), out convertedColour);

        float h, s, v; // convert Color object to HSV components
        // For red this gives h = 0, s = 1, v = 1, with all three components in the range 0 to 1.
        Color.RGBToHSV(convertedColour, out h, out s, out v);

        // The hue slider's position is also set directly; saturation and value are set only
        // through the picker's setters.
        avatarCustomiser.eyeColourOptions.GetComponent<Option_Color_Picker>().HueSlider.value = h;
        avatarCustomiser.eyeColourOptions.GetComponent<Option_Color_Picker>().setHue(h);
        avatarCustomiser.eyeColourOptions.GetComponent<Option_Color_Picker>().setSat(s);
        avatarCustomiser.eyeColourOptions.GetComponent<Option_Color_Picker>().setVal(v);
    }

    public void SetEyeSize()
    {
        avatarCustomiser.eyeSizeOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["eye_size"]);
        avatarCustomiser.eyeSizeOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["eye_size"];
    }

    public void SetEyeHeight()
    {
        avatarCustomiser.eyeHeightOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["eye_height"]);
        avatarCustomiser.eyeHeightOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["eye_height"];

    }

    public void SetEyeDepth()
    {
        avatarCustomiser.eyeDepthOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["eye_depth"]);
        avatarCustomiser.eyeDepthOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["eye_depth"];
    }

    public void SetEyeNarrow()
    {
        avatarCustomiser.eyeNarrowOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["eye_narrow"]);
        avatarCustomiser.eyeNarrowOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["eye_narrow"];
    }

    public void SetMouthSize()
    {
        avatarCustomiser.mouthSizeOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["mouth_size"]);
        avatarCustomiser.mouthSizeOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["mouth_size"];
    }

    public void SetMouthHeight()
    {
        avatarCustomiser.mouthHeightOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["mouth_height"]);
        avatarCustomiser.mouthHeightOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["mouth_height"];
    }

    public void SetNoseSize()
    {
        avatarCustomiser.noseSizeOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["nose_size"]);
        avatarCustomiser.noseSizeOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["nose_size"];
    }

    public void SetNoseCurve()
    {
        avatarCustomiser.noseCurveOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["nose_curve"]);
        avatarCustomiser.noseCurveOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["nose_curve"];
    }

    public void SetNoseDepth()
    {
        avatarCustomiser.noseDepthOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["nose_depth"]);
        avatarCustomiser.noseDepthOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["nose_depth"];
    }

    public void SetNoseTip()
    {
        // The nose tip slider is driven by the "nose_upturned" key.
        avatarCustomiser.noseTipOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["nose_upturned"]);
        avatarCustomiser.noseTipOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["nose_upturned"];
    }

    public void SetEyebrowStyle()
    {
        // The stored number is passed straight to the picker as an option index.
        avatarCustomiser.eyebrowStyleOptions.GetComponent<Option_Picker>().setOption((int)avatarCustomiser.avatarData["eyebrow_style"]);
    }

    public void SetEyebrowHeight()
    {
        avatarCustomiser.eyebrowHeightOptions.GetComponent<Option_Slider>().setProperty((float)avatarCustomiser.avatarData["eyebrow_height"]);
        avatarCustomiser.eyebrowHeightOptions.GetComponent<Option_Slider>().slider.value = (float)avatarCustomiser.avatarData["eyebrow_height"];
    }

    public void SetHairStyle()
    {
        int index = (int)avatarCustomiser.avatarData["hair_style"];

        // A stored style of 0 is remapped to 1, so this method never selects option 0. For
        // example, 0 becomes 1, while 1 and 3 pass through unchanged.
        if (index == 0)
        {
            index = 1;
        }

        avatarCustomiser.hairStyleOptions.GetComponent<Option_Picker>().setOption(index);
    }

    public void SetFacialHair()
    {
        // Unlike hair style, facial hair passes the stored index through unchanged, so 0 reaches
        // the picker.
        avatarCustomiser.facialHairOptions.GetComponent<Option_Picker>().setOption((int)avatarCustomiser.avatarData["facial_hair_style"]);
    }

    public void SetHairColour()
    {
        // hair_colour holds a name; AvatarManager's dictionary maps that name to a hex string,
        // which gets a '#' prefix before parsing.
        String convertedColourHTML = "#" + AvatarManager.instance.hairColourDict[avatarCustomiser.avatarData["hair_colour"].ToString()];
        int hairColourIndex = 0;

        // Records the name's position in the dictionary's enumeration order. With keys Black,
        // Brown, Blonde and a value of "Brown", the index becomes 1. If the name is not found,
        // hairColourIndex keeps its previous value.
        foreach (KeyValuePair<String, String> pair in AvatarManager.instance.hairColourDict)
        {
            if (pair.Key == (avatarCustomiser.avatarData["hair_colour"]).ToString())
            {
                avatarCustomiser.hairColourIndex = hairColourIndex;
                break;
            }

            hairColourIndex += 1;
        }

        Color convertedColour; // convert html String to Color object
        ColorUtility.TryParseHtmlString(convertedColourHTML, out convertedColour);

        float h, s, v; // convert Color object to HSV components
        Color.RGBToHSV(convertedColour, out h, out s, out v);

        avatarCustomiser.hairColourOptions.GetComponent<Option_Color_Picker>().setHue(h);
        avatarCustomiser.hairColourOptions.GetComponent<Option_Color_Picker>().setSat(s);
        avatarCustomiser.hairColourOptions.GetComponent<Option_Color_Picker>().setVal(v);

        // The label under the child named "TextOption" shows the colour name, not the hex value.
        avatarCustomiser.hairColourOptions.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = (avatarCustomiser.avatarData["hair_colour"]).ToString();
    }

    public void SetBackground()
    {
        int backgroundIndex = 0;

        // With no avatar NFTs in the inventory, the background name comes from avatarData.
        // Otherwise it comes from the current inventory avatar's metadata.
        if (InventoryManager.Instance.AllAvatarNFTs.Count <= 0)
        {
            // In the event of credentials issue or nft purchase/equip failed, will default back to NFT default settings
            foreach (Material background in avatarCustomiser.backgrounds)
            {
                // If no material name matches, backgroundIndex keeps its earlier value, and that
                // earlier material is then applied to the renderer.
                if (background.name == (avatarCustomiser.avatarData["background"]).ToString())
                {
                    avatarCustomiser.backgroundIndex = backgroundIndex;
                    break;
                }
                backgroundIndex += 1;
            }
            avatarCustomiser.backgroundUI.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = (avatarCustomiser.avatarData["background"]).ToString();
            avatarCustomiser.backgroundRenderer.material = avatarCustomiser.backgrounds[avatarCustomiser.backgroundIndex];
        }
        else
        {
            foreach (Material background in avatarCustomiser.backgrounds)
            {
                // Only the material lookup uses the current avatar's metadata. The label below
                // still shows avatarData's background name.
                if (background.name == (InventoryManager.Instance.CurrentAvatar.metadata["background"]).ToString())
                {
                    avatarCustomiser.backgroundIndex = backgroundIndex;
                    break;
                }
                backgroundIndex += 1;
            }
            avatarCustomiser.backgroundUI.transform.Find("TextOption").GetComponent<TextMeshProUGUI>().text = (avatarCustomiser.avatarData["background"]).ToString();
            avatarCustomiser.backgroundRenderer.material = avatarCustomiser.backgrounds[avatarCustomiser.backgroundIndex];
        }
    }
}
