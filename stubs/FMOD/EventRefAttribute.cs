// Stand-in for FMOD for Unity (FMODUnity; not available here): the EventRef inspector attribute on event-path string fields. Audio is not played.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}
