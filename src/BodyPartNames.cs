/// <summary>
/// Names the body parts held in BodyParts, to pick the one a picked-up item is parented to.
/// </summary>
public enum BodyPartNames
{
    RightHand,
    LeftHand,
    BodyCenter
}
