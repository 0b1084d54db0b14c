// Stand-in for the character customiser asset's UI scripts (namespace CC): option controls, tabs, UI sounds and cursor.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CC
{
    /// <summary>Base of the option controls: the avatar they act on (set by the scene, else the first one found).</summary>
    public abstract class CC_Option : MonoBehaviour
    {
        public CharacterCustomization customizer;
        public CC_Property Property = new CC_Property();
        protected CharacterCustomization Target => customizer != null ? customizer : (customizer = FindObjectOfType<CharacterCustomization>());
    }

    /// <summary>A slider setting a blendshape or a float (scalar) material property.</summary>
    public class Option_Slider : CC_Option
    {
        public enum Type { Blendshape, Scalar }
        public Type CustomizationType;
        public Slider slider;

        void Awake() { if (slider == null) slider = gameObject.AddComponent<Slider>(); }

        public void setProperty(float value)
        {
            Property.floatValue = value;
            if (CustomizationType == Type.Blendshape) Target.setBlendshapeByName(Property.propertyName, value);
            else Target.setFloatProperty(Property);
        }
    }

    /// <summary>A picker stepping through named options: textures, or blendshapes of which only the picked one is on.</summary>
    public class Option_Picker : CC_Option
    {
        public enum Type { Texture, Blendshape }
        public Type CustomizationType;
        public List<string> Objects = new List<string>();
        public int navIndex;

        public void setOption(int index)
        {
            navIndex = index;
            if (CustomizationType == Type.Texture)
            {
                Property.stringValue = Objects[index];
                Target.setTextureProperty(Property);
            }
            else
            {
                foreach (var name in Objects) Target.setBlendshapeByName(name, 0f);
                Target.setBlendshapeByName(Objects[index], 1f);
            }
        }
    }

    /// <summary>A hue/saturation/value picker setting a colour property (stringValue holds the hex, no '#').</summary>
    public class Option_Color_Picker : CC_Option
    {
        public Slider HueSlider;
        float hue, sat, val = 1f;

        public void setHue(float h) { hue = h; Apply(); }
        public void setSat(float s) { sat = s; Apply(); }
        public void setVal(float v) { val = v; Apply(); }

        void Apply()
        {
            var color = Color.HSVToRGB(hue, sat, val);
            Property.stringValue = ColorUtility.ToHtmlStringRGB(color);
            Target.setColorProperty(Property, color);
        }
    }

    /// <summary>Shows one tab (child of TabParent) and hides the others.</summary>
    public class Tab_Manager : MonoBehaviour
    {
        public GameObject TabParent;

        public void switchTab(int index)
        {
            for (int i = 0; i < TabParent.transform.childCount; i++)
                TabParent.transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }

    /// <summary>The UI manager singleton; its sounds are not played (there is no audio here).</summary>
    public class CC_UI_Manager : MonoBehaviour
    {
        public static CC_UI_Manager instance;
        void Awake() => instance = this;
        public void playUIAudio(int index) { }
    }

    /// <summary>The customiser scene's camera singleton; here only its cursor calls.</summary>
    public class CameraController : MonoBehaviour
    {
        public static CameraController instance;
        void Awake() => instance = this;
        public void setCursor(Texture2D texture) => Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
        public void setDefaultCursor() => Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
