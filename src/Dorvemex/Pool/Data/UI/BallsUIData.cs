/*
 * A ScriptableObject asset that holds ball sprites and colors, created from the
 * Pool/Data/UI/BallUIData path of the asset create menu.
 */
using UnityEngine;

namespace Dorvemex.Pool.Data.UI
{
    [CreateAssetMenu(menuName = "Pool/Data/UI/BallUIData", fileName = "BallUIData")]
    public class BallsUIData: ScriptableObject
    {
        /// <summary>
        /// The field: SerializeField target puts the attribute on each property's backing field, so
        /// Unity shows and saves these values in the inspector.
        /// </summary>
        [field: SerializeField] public Sprite DefaultBall { get; set; }
        [field: SerializeField] public Color DefaultColor { get; set; }
        [field: SerializeField] public Sprite SolidsBall { get; set; }
        [field: SerializeField] public Sprite StripesBall { get; set; }
        [field: SerializeField] public Color[] BallsColors { get; set; }
        [field: SerializeField] public Sprite[] BallsSprites { get; set; }
    }
}
