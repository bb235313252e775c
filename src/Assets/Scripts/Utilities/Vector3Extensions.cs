/*
 * Adds a Vector3 extension method that builds a SerializableVector3 from the vector.
 */
using UnityEngine;

public static class Vector3Extensions
{
    public static SerializableVector3 ConvertToSerializableVector3(this Vector3 vector)
    {
        return new SerializableVector3(vector);
    }
}
