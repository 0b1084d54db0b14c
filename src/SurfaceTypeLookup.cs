using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store per-surface types related to physics and rendering.
/// </summary>
public static class SurfaceTypeLookup
{
    /// <summary>
    /// Map of bounciness per-surface type.
    /// </summary>
    /// see https://answers.unity.com/questions/1032030/what-does-bounciness-do-in-a-physics-material.html
    /// see https://answers.unity.com/questions/12216/whats-the-difference-between-a-physics-material-an.html
    public static readonly Dictionary<CourseMeshData.EnumSurfaceTypes, float> BouncinessLookup = new Dictionary<CourseMeshData.EnumSurfaceTypes, float>
    {
        { CourseMeshData.EnumSurfaceTypes.Undefined, 0f },
        { CourseMeshData.EnumSurfaceTypes.PenaltyAreaGrass, 0f },
        { CourseMeshData.EnumSurfaceTypes.Rough, 0.48f },
        { CourseMeshData.EnumSurfaceTypes.Bunker, 5f },
        { CourseMeshData.EnumSurfaceTypes.Fairway, 0.2f },
        { CourseMeshData.EnumSurfaceTypes.Green, 0.4f },
        { CourseMeshData.EnumSurfaceTypes.FairwayFringe, 0.38f },
        { CourseMeshData.EnumSurfaceTypes.GreenFringe, 0.39f },
        { CourseMeshData.EnumSurfaceTypes.Tee, 0.3f },
        { CourseMeshData.EnumSurfaceTypes.Dirt, 0.4f },
        { CourseMeshData.EnumSurfaceTypes.Mulch, 0.4f },
        { CourseMeshData.EnumSurfaceTypes.SemiRough, 0.25f },
        { CourseMeshData.EnumSurfaceTypes.LongRough, 0.33f },
        { CourseMeshData.EnumSurfaceTypes.Water, 1f },
        { CourseMeshData.EnumSurfaceTypes.Concrete, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.Gravel, 0.15f },
        { CourseMeshData.EnumSurfaceTypes.Sand, 0.5f },
        { CourseMeshData.EnumSurfaceTypes.Shingle, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.Rock, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.Iron, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.Tree, 0.2f },
        { CourseMeshData.EnumSurfaceTypes.Grass, 0.2f },
        { CourseMeshData.EnumSurfaceTypes.Car, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.Mud, 1f },
        { CourseMeshData.EnumSurfaceTypes.Asphalt, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.Wood, 0.15f },
        { CourseMeshData.EnumSurfaceTypes.Brick, 0.1f }

    };
    /// <summary>
    /// Map of stopping/drag per-surface type.
    /// </summary>
    /// see https://answers.unity.com/questions/12216/whats-the-difference-between-a-physics-material-an.html
    public static readonly Dictionary<CourseMeshData.EnumSurfaceTypes, float> DragLookup = new Dictionary<CourseMeshData.EnumSurfaceTypes, float>
    {
        { CourseMeshData.EnumSurfaceTypes.Undefined, 0f },
        { CourseMeshData.EnumSurfaceTypes.PenaltyAreaGrass, 0f },
        { CourseMeshData.EnumSurfaceTypes.Rough, 0.05f },
        { CourseMeshData.EnumSurfaceTypes.Bunker, 0.9f },
        { CourseMeshData.EnumSurfaceTypes.Fairway, 0.001f },
        { CourseMeshData.EnumSurfaceTypes.Green, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.FairwayFringe, 0.01f },
        { CourseMeshData.EnumSurfaceTypes.GreenFringe, 0.004f },
        { CourseMeshData.EnumSurfaceTypes.Tee, 0.01f },
        { CourseMeshData.EnumSurfaceTypes.Dirt, 0.015f },
        { CourseMeshData.EnumSurfaceTypes.Mulch, 0.5f },
        { CourseMeshData.EnumSurfaceTypes.SemiRough, 0.1f },
        { CourseMeshData.EnumSurfaceTypes.LongRough, 0.3f },
        { CourseMeshData.EnumSurfaceTypes.Water, 20f },
        { CourseMeshData.EnumSurfaceTypes.Concrete, 0.001f },
        { CourseMeshData.EnumSurfaceTypes.Gravel, 0.04f },
        { CourseMeshData.EnumSurfaceTypes.Sand, 1f },
        { CourseMeshData.EnumSurfaceTypes.Shingle, 0.04f },
        { CourseMeshData.EnumSurfaceTypes.Rock, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.Iron, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.Tree, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.Grass, 0.02f },
        { CourseMeshData.EnumSurfaceTypes.Car, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.Mud, 1f },
        { CourseMeshData.EnumSurfaceTypes.Asphalt, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.Wood, 0.0001f },
        { CourseMeshData.EnumSurfaceTypes.Brick, 0.0001f }

    };
    /// <summary>
    /// Get the sufrace type enum from a string.
    /// </summary>
    public static readonly Dictionary<string, CourseMeshData.EnumSurfaceTypes> SurfaceNameLookup = new Dictionary<string, CourseMeshData.EnumSurfaceTypes>
    {
        { "undefined", CourseMeshData.EnumSurfaceTypes.Grass },
        { "default", CourseMeshData.EnumSurfaceTypes.Grass },
        { "penalty", CourseMeshData.EnumSurfaceTypes.PenaltyAreaGrass },
        { "rough", CourseMeshData.EnumSurfaceTypes.Rough },
        { "bunker", CourseMeshData.EnumSurfaceTypes.Bunker },
        { "fairway", CourseMeshData.EnumSurfaceTypes.Fairway },
        { "green", CourseMeshData.EnumSurfaceTypes.Green },
        { "fairwayfringe", CourseMeshData.EnumSurfaceTypes.FairwayFringe },
        { "greenfringe", CourseMeshData.EnumSurfaceTypes.GreenFringe },
        { "fringe", CourseMeshData.EnumSurfaceTypes.GreenFringe },
        { "tee", CourseMeshData.EnumSurfaceTypes.Tee },
        { "dirt", CourseMeshData.EnumSurfaceTypes.Dirt },
        { "mulch", CourseMeshData.EnumSurfaceTypes.Mulch },
        { "semirough", CourseMeshData.EnumSurfaceTypes.SemiRough },
        { "longrough", CourseMeshData.EnumSurfaceTypes.LongRough },
        { "water", CourseMeshData.EnumSurfaceTypes.Water },
        { "concrete", CourseMeshData.EnumSurfaceTypes.Concrete },
        { "gravel", CourseMeshData.EnumSurfaceTypes.Gravel },
        { "sand", CourseMeshData.EnumSurfaceTypes.Sand },
        { "shingle", CourseMeshData.EnumSurfaceTypes.Shingle },
        { "rock", CourseMeshData.EnumSurfaceTypes.Rock },
        { "iron", CourseMeshData.EnumSurfaceTypes.Iron },
        { "tree", CourseMeshData.EnumSurfaceTypes.Tree },
        { "grass", CourseMeshData.EnumSurfaceTypes.Grass },
        { "car", CourseMeshData.EnumSurfaceTypes.Car },
        { "metal", CourseMeshData.EnumSurfaceTypes.Car },
        { "tin", CourseMeshData.EnumSurfaceTypes.Car },
        { "mud", CourseMeshData.EnumSurfaceTypes.Mud },
        { "asphalt", CourseMeshData.EnumSurfaceTypes.Asphalt },
        { "road", CourseMeshData.EnumSurfaceTypes.Asphalt },
        { "wood", CourseMeshData.EnumSurfaceTypes.Wood },
        { "brick", CourseMeshData.EnumSurfaceTypes.Brick },

    };
    /// <summary>
    /// Determine which Surface Types that use a sat-cached texture
    /// </summary>
    public static readonly Dictionary<CourseMeshData.EnumSurfaceTypes, bool> SurfaceTypesWithSatImage = new Dictionary<CourseMeshData.EnumSurfaceTypes, bool>
    {
        { CourseMeshData.EnumSurfaceTypes.Undefined, true },
        { CourseMeshData.EnumSurfaceTypes.PenaltyAreaGrass, true },
        { CourseMeshData.EnumSurfaceTypes.Rough, true },
        { CourseMeshData.EnumSurfaceTypes.Bunker, true },
        { CourseMeshData.EnumSurfaceTypes.Fairway, true },
        { CourseMeshData.EnumSurfaceTypes.Green, true },
        { CourseMeshData.EnumSurfaceTypes.FairwayFringe, true },
        { CourseMeshData.EnumSurfaceTypes.GreenFringe, true },
        { CourseMeshData.EnumSurfaceTypes.Tee, true },
        { CourseMeshData.EnumSurfaceTypes.Dirt, true },
        { CourseMeshData.EnumSurfaceTypes.Mulch, true },
        { CourseMeshData.EnumSurfaceTypes.SemiRough, true },
        { CourseMeshData.EnumSurfaceTypes.LongRough, true },
        { CourseMeshData.EnumSurfaceTypes.Concrete, true },
        { CourseMeshData.EnumSurfaceTypes.Gravel, true },
        { CourseMeshData.EnumSurfaceTypes.Sand, true },
        { CourseMeshData.EnumSurfaceTypes.Shingle, true },
        { CourseMeshData.EnumSurfaceTypes.Rock, true },
        { CourseMeshData.EnumSurfaceTypes.Grass, true },
        { CourseMeshData.EnumSurfaceTypes.Asphalt, true },
    };

}
