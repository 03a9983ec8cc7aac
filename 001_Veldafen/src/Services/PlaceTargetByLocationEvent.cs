/*
 * Prism event whose payload is a SkiaSharp SKPoint.
 */
using Prism.Events;
using SkiaSharp;

namespace Veldafen.Services
{
    public class PlaceTargetByLocationEvent : PubSubEvent<SKPoint>
    {
        public PlaceTargetByLocationEvent()
        {
        }
    }
}
