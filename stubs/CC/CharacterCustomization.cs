// Stand-in for the character customiser asset's CharacterCustomization and its data (namespace CC): no meshes; keeps what is set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CC
{
    /// <summary>One customisable avatar: the calls set its state, which StoredCharacterData keeps.</summary>
    public class CharacterCustomization : MonoBehaviour
    {
        public List<scrObj_Apparel> ApparelTables = new List<scrObj_Apparel>();
        public List<scrObj_Hair> HairTables = new List<scrObj_Hair>();
        public CC_CharacterData StoredCharacterData = new CC_CharacterData();
        public bool initComplete;

        /// <summary>Sizes the apparel and hair slots to the tables and marks the avatar ready.</summary>
        void Start()
        {
            while (StoredCharacterData.ApparelNames.Count < ApparelTables.Count) StoredCharacterData.ApparelNames.Add("");
            while (StoredCharacterData.HairNames.Count < HairTables.Count) StoredCharacterData.HairNames.Add("");
            initComplete = true;
        }

        /// <summary>Sets a blendshape weight by name (there is no mesh: the weight is kept).</summary>
        public void setBlendshapeByName(string name, float value, bool save = true) => StoredCharacterData.Blendshapes[name] = value;

        /// <summary>Puts item <paramref name="selection"/> of the slot's table (or of the given table) on.</summary>
        public void setApparel(int selection, int slot, scrObj_Apparel table = null)
        {
            table = table ?? ApparelTables[slot];
            var item = table.Items[selection];
            while (StoredCharacterData.ApparelNames.Count <= slot) StoredCharacterData.ApparelNames.Add("");
            StoredCharacterData.ApparelNames[slot] = item.Name;
        }

        /// <summary>Puts hairstyle <paramref name="selection"/> of the slot's hair table on.</summary>
        public void setHair(int selection, int slot)
        {
            while (StoredCharacterData.HairNames.Count <= slot) StoredCharacterData.HairNames.Add("");
            StoredCharacterData.HairNames[slot] = HairTables[slot].Hairstyles[selection].Name;
        }

        public void setHairColor(CC_Property property, Color color, int slot, bool save = true) => StoredCharacterData.HairColors[slot] = color;
        public void setTextureProperty(CC_Property property, bool save = true) => Keep(property);
        public void setFloatProperty(CC_Property property, bool save = true) => Keep(property);
        public void setColorProperty(CC_Property property, Color color, bool save = true) => Keep(new CC_Property { propertyName = property.propertyName, meshTag = property.meshTag, stringValue = ColorUtility.ToHtmlStringRGB(color) });

        void Keep(CC_Property p)
        {
            var list = StoredCharacterData.Properties;
            list.RemoveAll(q => q.propertyName == p.propertyName && q.meshTag == p.meshTag);
            list.Add(new CC_Property { propertyName = p.propertyName, meshTag = p.meshTag, stringValue = p.stringValue, floatValue = p.floatValue });
        }
    }

    /// <summary>What an avatar wears and looks like, as last set.</summary>
    [Serializable]
    public class CC_CharacterData
    {
        public List<string> ApparelNames = new List<string>();
        public List<string> HairNames = new List<string>();
        public Dictionary<int, Color> HairColors = new Dictionary<int, Color>();
        public Dictionary<string, float> Blendshapes = new Dictionary<string, float>();
        public List<CC_Property> Properties = new List<CC_Property>();
    }

    /// <summary>A material property (texture name, float or colour) on the meshes with a tag.</summary>
    [Serializable]
    public class CC_Property
    {
        public string propertyName = "";
        public string stringValue = "";
        public float floatValue;
        public string meshTag = "";
    }

    /// <summary>A table of apparel items for one slot.</summary>
    public class scrObj_Apparel : ScriptableObject
    {
        public List<Apparel> Items = new List<Apparel>();

        [Serializable]
        public class Apparel
        {
            public string Name = "";
            public GameObject Mesh;
            public Texture2D PFP;
            public string assetID = "";
        }
    }

    /// <summary>A table of hairstyles for one slot.</summary>
    public class scrObj_Hair : ScriptableObject
    {
        public List<Hairstyle> Hairstyles = new List<Hairstyle>();

        [Serializable]
        public class Hairstyle
        {
            public string Name = "";
        }
    }
}
