/*
 * Marker attribute with no members, tagging classes such as UnityUnknownDeviceProfile.
 */
using System;

namespace InControl
{
    public sealed class AutoDiscover : Attribute
    {
        public AutoDiscover()
        {
        }
    }
}
