/*
 * Marker attribute with no data that may only be placed on enum declarations.
 */
using System;

namespace CoreKit.Config
{
    [System.AttributeUsage(System.AttributeTargets.Enum)]
    public class ChannelTagAttribute : Attribute
    {
        public ChannelTagAttribute()
        {

        }
    }
}
