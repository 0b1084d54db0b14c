// Stand-in for JimmysUnityUtilities (array helpers): only ContainsIndex.
namespace JimmysUnityUtilities
{
    public static class ArrayExtensions
    {
        /// <summary>True when index is a valid index of the array's given dimension.</summary>
        public static bool ContainsIndex(this System.Array array, int index, int dimension) => index >= 0 && index < array.GetLength(dimension);
    }
}
