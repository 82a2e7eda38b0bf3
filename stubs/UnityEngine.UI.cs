// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): plain
// components that hold what the screen shows; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class GridLayoutGroup : Behaviour
    {
        public int constraintCount;
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter
    }

    public class BaseEventData { }

    public class EventTrigger : Behaviour
    {
        [Serializable]
        public class TriggerEvent
        {
            private List<Action<BaseEventData>> listeners;

            public void AddListener(Action<BaseEventData> call) => (listeners ??= new List<Action<BaseEventData>>()).Add(call);

            public void Invoke(BaseEventData eventData) => listeners?.ForEach(call => call(eventData));
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>
        /// The event system calls this when the pointer enters the object.
        /// </summary>
        public void OnPointerEnter(BaseEventData eventData)
        {
            triggers.FindAll(e => e.eventID == EventTriggerType.PointerEnter).ForEach(e => e.callback.Invoke(eventData));
        }
    }
}
