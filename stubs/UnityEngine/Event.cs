// Stand-in for the Unity engine (UnityEngine): the IMGUI event of an OnGUI pass. No GUI is drawn, so the current event is always a repaint.
namespace UnityEngine
{
    public enum EventType
    {
        Repaint = 7,
    }

    public class Event
    {
        private static readonly Event s_repaint = new Event();

        public static Event current
        {
            get { return s_repaint; }
        }

        public EventType type
        {
            get { return EventType.Repaint; }
        }
    }
}
