/*
 * Property attribute carrying a minimum float for an inspector field.
 */
using UnityEngine;

namespace Colorful
{
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float Min;

        public MinAttribute(float min)
        {
            Min = min;
        }
    }
}
