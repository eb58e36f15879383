/*
 * Builds an array of the requested size with every slot holding a fresh new T() rather than the
 * default value.
 */
namespace TelreRex
{
    class ArrayHelper
    {
        public static T[] CreateArray<T>(int arraySize) where T : new()
        {
            T[] arrays = new T[arraySize];
            for (int i = 0; i < arrays.Length; i++)
            {
                arrays[i] = new T();
            }
            return arrays;
        }
    }
}
