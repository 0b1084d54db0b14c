/*
 * A component holding data for one marker object: a type from MarkerTypesEnum, a difficulty, and
 * hole-related numbers and strings. The numbers start at zero and the strings at empty. It has no
 * behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class MarkerSettings : MonoBehaviour
{

    public enum MarkerTypesEnum
    { Undefined,Tee,Pin,North,Green,Fairway,FlyByPath,LightObject,ReflectionProbes, InBoundsCollider,DangerZone,DollyCart,
        SkyAndFog,PostProcessing,Tee_Mesh,OOB,Aim_Marker,PuttingZone,DirLight,Ocean,PenaltyArea,DummyObject,FoliageThumbnail,
        InBoundsArea,CityLightControl,OutsideColliders,FoliageTransform,PlaceObjectTransform,RainController,TimeOfDaySettings,FogSettings,VSPro,
        GPUInst}

    public enum DifficulyEnum { Undefined,Easy,Normal,Hard}

    public MarkerTypesEnum Type;
    public DifficulyEnum Difficulty;
    public int HoleAssignedTo =0;
    public string Uid ="";
    public string FlagTexture ="";
    public int TeeType = 0;
    public int Par = 0;
    public int Yardage = 0;
    public int StrokeIndex = 0;
    public float AngleOffset = 0f;



    /// <summary>
    /// A two-slot array whose entries start as null, not empty strings.
    /// </summary>
    public string[] UIPosition = new string[2];
}
